namespace Component.Images.DockPanels
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.IO;
  using System.Linq;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Threading;

  using Bible.Common;
  using Bible.Common.Actions;
  using Bible.Common.XML;
  using Component.Images.Objects;

  using Source.ImageData;

  /// <summary>
  /// Interaction logic for ImagesManagerPanel.xaml.
  /// </summary>
  public partial class ImagesManagerPanel : UserControl
  {
    #region Constants
    /// <summary>
    /// Resolved against the application root folder; each direct subfolder here gets its own
    /// catalog, and nested folders are reached by recursion.
    /// </summary>
    private const string IMAGES_FOLDER = @"Images\";
    private const string DEFAULT_FILE = "Default";
    /// <summary>
    /// Catalogs sit among the images with this extension, so the renaming loop skips any file that
    /// has it.
    /// </summary>
    private const string IMAGES_CONFIG_EXT = ".mgmp";
    #endregion

    #region Fields
    private Collection<BaseFileItem> ImagesGroups { get; set; }
    private Collection<SourceFileLocation> LocalFiles { get; set; }
    private bool _isLoaded = false;
    #endregion

    /// <summary>
    /// Initializes a new instance of the ImagesManagerPanel class.
    /// </summary>
    public ImagesManagerPanel()
    {
      this.InitializeComponent();

      this.LocalFiles = new Collection<SourceFileLocation>();
      this.ImagesGroups = new Collection<BaseFileItem>();
    }

    /// <summary>
    /// retrieve the configuration file for the specified folder
    /// </summary>
    /// <param name="imagePath"></param>
    /// <returns></returns>
    private string GetImagesConfigFile(string imagePath)
    {
      // Lookup order is the full culture name, then the parent culture tag, then "Default", e.g.
      // "fr-CA.mgmp", "fr.mgmp", "Default.mgmp". The default path is returned even if that file
      // does not exist, so callers must check for it.
      string fileName = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
      string configFile = Path.Combine(imagePath, fileName + IMAGES_CONFIG_EXT);
      //search for a configuration file with a culture name
      if (File.Exists(configFile))
      {
        return configFile;
      }
      else
      {
        //search for a configuration file with a culture name parent
        fileName = System.Threading.Thread.CurrentThread.CurrentCulture.Parent.IetfLanguageTag;
        configFile = Path.Combine(imagePath, fileName + IMAGES_CONFIG_EXT);
        if (File.Exists(configFile))
        {
          return configFile;
        }
        else
        {
          //search for a configuration file with a culture name default
          fileName = DEFAULT_FILE;
          return Path.Combine(imagePath, fileName + IMAGES_CONFIG_EXT);
        }
      }
    }

    /// <summary>
    /// Opens available files
    /// </summary>
    /// <returns></returns>
    private void ReadFiles()
    {
      // Each folder is scanned into its own catalog first; the top-level items of all catalogs are
      // then merged, so same-named groups from different folders show as one node.
      string relativeFolder = Path.Combine(CommonFunctions.GetApplicationRootFolder(), IMAGES_FOLDER);
      GetImagesFiles(relativeFolder);

      foreach (SourceFileLocation sourceFile in this.LocalFiles)
      {
        foreach (BaseFileItem mediaItem in sourceFile.LocalImagesGroups)
        {
          MergeGroups(this.ImagesGroups, mediaItem);
        }
      }

      // Bound only after merging. ImagesGroups is a plain Collection, so items added later would
      // not reach the tree.
      this.ImagesTreeItems.ItemsSource = this.ImagesGroups;

      // Saving on close does nothing until this is set, so a panel closed before the background
      // load ran writes no catalogs.
      _isLoaded = true;
    }

    /// <summary>
    /// Gets all the files that are in the given directory or in any underlining folder and add the information to the control specified
    /// </summary>
    /// <param name="directory"></param>
    /// <returns></returns>
    private void GetImagesFiles(string directory)
    {
      if (!Directory.Exists(directory))
      {
        return;
      }

      IEnumerable<string> directories = Directory.EnumerateDirectories(directory);
      foreach (string imagePath in directories)
      {
        // Location is the catalog path whether or not that file exists yet; saving writes to it.
        string configFile = GetImagesConfigFile(imagePath);
        SourceFileLocation sourceFileLocation = new SourceFileLocation();
        sourceFileLocation.Location = configFile;

        if (File.Exists(configFile))
        {
          // An existing catalog is used as it is. Its files are not renamed, and it is marked so
          // saving leaves it alone.
          sourceFileLocation.LocalImagesGroups = Serialization.XmlDeserialize<Collection<BaseFileItem>>(configFile);
          sourceFileLocation.LoadedFromConfiguration = true;
        }
        else
        {
          //find all files in the directory
          IEnumerable<string> imageFiles = Directory.GetFiles(imagePath);
          Group imageItem = null;
          if (imageFiles.Count() > 0)
          {
            //get all folders
            string folder = Path.Combine(CommonFunctions.GetApplicationRootFolder(), IMAGES_FOLDER);
            // The path below the images folder becomes a chain of nested folder groups, e.g.
            // "Maps\Old" gives group "Maps" holding group "Old". imageItem ends on the deepest
            // group, which receives the files.
            string folders = imagePath.Substring(folder.Length);
            string[] details = folders.Split('\\', '/');
            imageItem = new Group()
            {
             ItemType = ItemType.Folder,
             Name = details[0]
            };

            sourceFileLocation.LocalImagesGroups.Add(imageItem);
            for (int i = 1; i < details.Length; i++)
            {
              Group group = new Group()
              {
                ItemType = ItemType.Folder,
                Name = details[i]
              };
              imageItem.ChildGroups.Add(group);
              imageItem = group;
            }
          }

          // Non-catalog files are renamed in enumeration order to the folder's name plus a
          // six-digit index, e.g. the third file in "Maps" becomes "Maps000003.jpg".
          int index = 1;
          foreach (string imageFile in imageFiles)
          {
            string extension = Path.GetExtension(imageFile);
            if (extension.Equals(IMAGES_CONFIG_EXT))
            {
              continue;
            }

            string name = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(imageFile));
            string newFile;
            // Indexes whose name is already taken, e.g. by an earlier rename, are skipped.
            while (File.Exists(newFile = Path.Combine(Path.GetDirectoryName(imageFile), string.Format("{0}{1:d6}{2}", name, index, extension))))
              index++;
            File.Move(imageFile, newFile);

            // Name and Description keep the file's name from before the rename. FileLocation is
            // the new path made relative to the application root folder.
            SourceFile sourceFile = new SourceFile()
            {
              Description = Path.GetFileNameWithoutExtension(imageFile),
              Name = Path.GetFileNameWithoutExtension(imageFile),
              ItemType = ItemType.Drawing,
              FileLocation = newFile.Substring(CommonFunctions.GetApplicationRootFolder().Length)
            };

            imageItem.ChildGroups.Add(sourceFile);
            index++;
          }
        }

        // Subfolders are catalogued by this recursive call, whether this folder's catalog was read
        // or scanned. Each becomes its own SourceFileLocation in LocalFiles.
        GetImagesFiles(imagePath);

        // Folders that produced no items, or a catalog that deserialized to null, are left out and
        // never saved.
        if (sourceFileLocation.LocalImagesGroups != null && sourceFileLocation.LocalImagesGroups.Count > 0)
        {
          LocalFiles.Add(sourceFileLocation);
        }
      }
    }

    /// <summary>
    /// Save any files not loaded from configuration
    /// </summary>
    public void SaveConfiguration()
    {
      // Only catalogs built by scanning are written. Catalogs read from disk are never
      // overwritten.
      if (_isLoaded)
      {
        foreach (SourceFileLocation sourceFile in this.LocalFiles)
        {
          if (!sourceFile.LoadedFromConfiguration)
          {
            Serialization.XmlSerialize(sourceFile.LocalImagesGroups, sourceFile.Location);
          }
        }
      }
    }

    /// <summary>
    /// Items match by Name, case-sensitive. A matching group takes in the incoming group's children
    /// recursively, and a file whose name matches a group is added into that group. Against an
    /// existing file, the incoming item is dropped. Unmatched items are appended by reference, so
    /// the tree shares objects with the catalogs.
    /// </summary>
    private void MergeGroups(Collection<BaseFileItem> ImagesGroups,
      BaseFileItem mediaItem)
    {
      if (ImagesGroups != null)
      {
        BaseFileItem existingGroup = ImagesGroups.FirstOrDefault(i => i.Name.Equals(mediaItem.Name));
        if (existingGroup != null)
        {
          Group group = existingGroup as Group;
          if (group != null)
          {
            Group subgroup = mediaItem as Group;
            if (subgroup != null)
            {
              foreach (BaseFileItem media in subgroup.ChildGroups)
              {
                //we have a group already existing
                this.MergeGroups(group.ChildGroups, media);
              }
            }
            else
            {
              SourceFile file = mediaItem as SourceFile;
              if (file != null)
              {
                group.ChildGroups.Add(file);
              }
            }
          }
        }
        else
        {
          ImagesGroups.Add(mediaItem);
        }
      }
    }

    private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
      // Deferred at Background priority so the panel can render before the folder scan and renames
      // run on the UI thread.
      this.Dispatcher.BeginInvoke(
        DispatcherPriority.Background,
        new System.Action(() =>
          {
            // The panel is loaded again each time it is shown; its folders are scanned once.
            if (!_isLoaded) this.ReadFiles();
          }));
    }

    private void ImagesTreeItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      if (this.ImagesTreeItems.SelectedItem != null)
      {
        SourceFile currentImages = this.ImagesTreeItems.SelectedItem as SourceFile;
        if (currentImages != null)
        {
          // Only SourceFile items open; double-clicking a group does nothing.
          MessengerInfoMessage.SendMessage(
            Properties.Resources.ModuleName,
            string.Format("{0} {1} {2}", Properties.Resources.OpenText, currentImages.ItemType, currentImages.Name),
            MessageType.Information);

          // The file location becomes the document's unique identifier. Maps open as ImageData
          // documents, drawings and pictures as Image documents.
          switch (currentImages.ItemType)
          {
            case ItemType.Map:
              MessengerOpenDocument.Open(
                Properties.Resources.ModuleName,
                new OpenImageDocumentEventArgs(
                  currentImages.FileLocation,                 // uniqueIdentifier
                  Properties.Resources.ModuleName,            // documentTitle
                  DocumentType.ImageData,                     // DocumentType
                  currentImages.Name,                         // header
                  CommonFunctions.GetImage(Properties.Resources.ImagesManager16),
                  currentImages.Description,                  // toolTip
                  null));
              break;
            case ItemType.Drawing:
            case ItemType.Picture:
              MessengerOpenDocument.Open(
                Properties.Resources.ModuleName,
                new OpenImageDocumentEventArgs(
                  currentImages.FileLocation,                 // uniqueIdentifier
                  Properties.Resources.ModuleName,            // documentTitle
                  DocumentType.Image,                         // DocumentType
                  currentImages.Name,                         // header
                  CommonFunctions.GetImage(Properties.Resources.ImagesManager16),
                  currentImages.Description,                  // toolTip
                  null));
              break;
          }
        }
      }
    }
  }
}
