/*
 * Holds a CreateRectPresenter and one flag for each of four sides.
 */
namespace Prinovex.Frame.Support.Rect.Presenter
{
    internal struct CollideInformation
    {
        public CreateRectPresenter op_rect;

        public bool right;
        public bool bottom;
        public bool left;
        public bool top;
    }
}
