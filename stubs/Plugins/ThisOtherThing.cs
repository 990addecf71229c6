// Stand-in for the third-party asset UI Shapes by ThisOtherThing (not its code): the game imports ThisOtherThing.UI and ThisOtherThing.UI.Shapes and calls none of their members, so only one shape is declared; it draws nothing.
namespace ThisOtherThing.UI.Shapes
{
    public class Rectangle : UnityEngine.UI.MaskableGraphic { }
}
