/*
 * Items that carry a name and a reference to the UIFrame that owns them.
 */
namespace SpyGUI
{
    internal interface IChild
    {
        string Name { get; set; }
        UIFrame Owner { get; set; }
    }
}
