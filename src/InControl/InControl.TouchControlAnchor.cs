/*
 * Nine anchors ordered column by column, so value = column × 3 + row; for example TopRight = 2 × 3
 * + 0 = 6.
 */
namespace InControl {
    public enum TouchControlAnchor : int {
        TopLeft = 0,
        CenterLeft = 1,
        BottomLeft = 2,
        TopCenter = 3,
        Center = 4,
        BottomCenter = 5,
        TopRight = 6,
        CenterRight = 7,
        BottomRight = 8,
    }
}
