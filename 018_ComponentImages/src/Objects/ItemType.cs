/*
 * Kinds of catalog item; Group sorts children in this declaration order.
 */
namespace Component.Images.Objects
{
  public enum ItemType
  {
    Folder,
    Drawing,
    Picture,
    Map
  }
}
