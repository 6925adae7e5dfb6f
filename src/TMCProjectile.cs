/*
 * Declares an abstract base for projectiles. Subclasses report whether they are active, advance by
 * a given time step, clean up on despawn and supply their own save/load, while the transform is
 * always saved.
 */
using UnityEngine;

public abstract class TMCProjectile : MonoBehaviour, SaveLoadComponentInterface
{
	public abstract bool IsProjectileActive();
	public abstract void UpdateProjectile(float deltaSeconds);
	public abstract void OnProjectileDespawn();

	public bool ShouldSaveLoadTheTransform()
	{
		return true;
	}
	public abstract string CreateSaveTag(string savedInstanceID, string propertyName);
	public abstract void SaveComponent(ES2Writer activeWriter, string savedInstanceID);
	public abstract void PreLoadComponent();
	public abstract void LoadComponent(ES2Reader activeReader, string savedInstanceID);
	public abstract void PostLoadComponent();
}
