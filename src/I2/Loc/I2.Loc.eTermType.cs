/*
 * Seven term kinds numbered 0 to 6 in I2.Loc; the default is Text.
 */
namespace I2.Loc {
    public enum eTermType : int {
        Text = 0,
        Font = 1,
        Texture = 2,
        AudioClip = 3,
        GameObject = 4,
        Sprite = 5,
        Object = 6,
    }
}
