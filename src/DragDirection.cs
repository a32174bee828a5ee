/*
 * Names four sides, each a separate bit, so sides can be OR-combined.
 */
namespace GradFlash {
    public enum DragDirection {
        Top = 0x01,
        Left = 0x02,
        Right = 0x04,
        Bottom = 0x08
    }
}
