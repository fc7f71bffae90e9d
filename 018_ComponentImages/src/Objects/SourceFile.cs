/*
 * Leaf catalog item that points to an image file's location.
 */
namespace Component.Images.Objects
{
  using System;

  [Serializable]
  public class SourceFile : BaseFileItem
  {
    public string FileLocation { get; set; }

    public string Description { get; set; }
  }
}
