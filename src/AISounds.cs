/*
 * Switches one AudioSource between a looping idle clip and a looping attack clip. It restarts
 * playback only when the requested clip differs from the loaded one. SoundPlayer is set in Start,
 * so the play methods need Start to have run.
 */
using UnityEngine;

public class AISounds : MonoBehaviour {


    public AudioClip IdleSound;
    public AudioClip AttackSound;

    private AudioSource SoundPlayer;


    void Start()
    {

        
        SoundPlayer = gameObject.GetComponent<AudioSource>();

      
      

    }

   public void PlayIdle()
    {

       
        // Comparing clips means calling this every frame keeps the loop running instead of
        // restarting it.
        if(SoundPlayer.clip != IdleSound)
        {

            SoundPlayer.Stop();
            SoundPlayer.clip = IdleSound;
            SoundPlayer.loop = true;
            SoundPlayer.Play();
        }
    }

    public void PlayAttack()
    {
       
       if (SoundPlayer.clip != AttackSound)
        {
            SoundPlayer.Stop();
            SoundPlayer.clip = AttackSound;
            SoundPlayer.loop = true;
            SoundPlayer.Play();

        }

    }

}
