/*
 * Keeps the recent-file list, a derived recent-folder list and the Windows taskbar jump list in
 * step, all stored as XML through IInterProcessData. Every method reads the XML again into a new
 * RecentDocumentManager, changes it and writes the serialized result back, so no list state lives
 * in this class between calls. Add registers the file, stores the list, then rebuilds the folder
 * list and the jump list. Both of those rebuilds read from the store, which is why the save must
 * come first. Remove drops one entry and rebuilds the jump list, but it leaves the folder list
 * unchanged.
 */
using ActiproSoftware.Windows.DocumentManagement;
using Microsoft.Win32;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Taskbar;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Framework;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace Phx.Components.UI.ApplicationService.Project;

internal class RecentFileService : IRecentFileService
{
	public RecentFileService(ApplicationService applicationService)
    {
		ApplicationService = applicationService;
    }

	public ApplicationService ApplicationService { get; }

    public void Add(Uri location)
    {
	    // A null list means nothing is stored yet, so the manager starts empty. A list that fails
	    // to deserialize is ignored in the same way, and the write below then replaces the stored
	    // XML with the new, shorter list.
	    XElement recentFileList = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetRecentFileListV3();
		RecentDocumentManager manager = new RecentDocumentManager();
		if (recentFileList is not null)
		{
			try
			{
				manager.Deserialize(recentFileList.ToString());
			}
			catch
			{
			}
		}

		// The returned entry for this location then gets a tag and icons. The tag "File" separates
		// these entries from the "Location" entries that UpdateLocations builds.
		IDocumentReference document = manager.NotifyDocumentOpened(location);
		document.Tag = "File";
		// A path with no extension gives an empty string and gets no icon. The match is
		// case-sensitive, so ".SPF" gets no icon here, unlike the lower-cased match in
		// UpdateTaskBar.
		switch (Path.GetExtension(location.AbsolutePath))
		{
			case ".spf":
				document.ImageSourceLarge = ImageLibrary.LoadBitmap("Resources/Images/PatternRed32.png");
				document.ImageSourceSmall = ImageLibrary.LoadBitmap("Resources/Images/PatternRed16.png");
				break;
			case ".spfkw":
				document.ImageSourceLarge = ImageLibrary.LoadBitmap("Resources/Images/Icons/spfkw.ico");
				document.ImageSourceSmall = ImageLibrary.LoadBitmap("Resources/Images/Icons/spfkw.ico");
				break;
			case ".spef":
			case ".sprf":
				document.ImageSourceLarge = ImageLibrary.LoadBitmap("Resources/Images/PatternElementOrange32.png");
				break;
			case ".smf":
			case ".scaf":
			case ".smaf":
				document.ImageSourceLarge = ImageLibrary.LoadBitmap("Resources/Images/KnittingElementBlue32.png");
				document.ImageSourceSmall = ImageLibrary.LoadBitmap("Resources/Images/KnittingElementBlue16.png");
				break;
			case ".slsf":
			case ".slsfkw":
				document.ImageSourceLarge = ImageLibrary.LoadBitmap("Resources/Images/ShapeGreen32.png");
				document.ImageSourceSmall = ImageLibrary.LoadBitmap("Resources/Images/ShapeGreen16.png");
				break;
			case ".sdpf":
				document.ImageSourceLarge = ImageLibrary.LoadBitmap("Resources/Images/Icons/sdpf.ico");
				document.ImageSourceSmall = ImageLibrary.LoadBitmap("Resources/Images/Icons/sdpf.ico");
				break;
			case ".gks":
			case ".sgsf":
				document.ImageSourceLarge = ImageLibrary.LoadBitmap("Resources/Images/gks32.png");
				document.ImageSourceSmall = ImageLibrary.LoadBitmap("Resources/Images/gks16.png");
				break;
			case ".mdv":
			case ".spfm1":
			case ".simx":
				document.ImageSourceLarge = ImageLibrary.LoadBitmap("Resources/Images/Icons/m1plus.ico");
				document.ImageSourceSmall = ImageLibrary.LoadBitmap("Resources/Images/Icons/m1plus.ico");
				break;
			case ".jac":
				document.ImageSourceLarge = ImageLibrary.LoadBitmap("Resources/Images/Icons/mcjac.ico");
				document.ImageSourceSmall = ImageLibrary.LoadBitmap("Resources/Images/Icons/mcjac.ico");
				break;
		}

		// This must run before the two calls below, because each of them reads the list back from
		// the store rather than taking this manager.
		DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRecentFileListV3(XElement.Parse(manager.Serialize()));
		UpdateLocations();
		UpdateTaskBar();
	}

    /// <summary>
    /// Only a string that Uri.IsWellFormedUriString accepts as an absolute URI is looked up. Any
    /// other string, or a URI with no matching entry, leaves the store untouched. Unlike Add, a
    /// deserialization exception here reaches the caller.
    /// </summary>
    public void Remove(string filename)
    {
	    XElement recentFileList = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetRecentFileListV3();
	    if (recentFileList is not null)
	    {
		    RecentDocumentManager manager = new RecentDocumentManager();
		    manager.Deserialize(recentFileList.ToString());
		    if (Uri.IsWellFormedUriString(filename, UriKind.Absolute))
		    {
				Uri fileUri = new Uri(filename);
				IDocumentReference document = manager.Documents.FirstOrDefault(document => document.Location == fileUri);
				if (document is not null)
				{
					manager.Documents.Remove(document);
					DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRecentFileListV3(XElement.Parse(manager.Serialize()));
					UpdateTaskBar();
				}
		    }
	    }
    }

    /// <summary>
    /// Builds a new jump list on every call: first a recent-files category, then a fixed list of
    /// new-item tasks. It pushes the list to the shell unless the user's settings turn off document
    /// tracking.
    /// </summary>
    public void UpdateTaskBar()
    {
	    JumpList jumpList = JumpList.CreateJumpList();
	    string executible = ApplicationSettings.Directories.ApplicationFileName;
	    // The numbers passed with iconFile select an icon by position in that file. Each new-item
	    // task reuses the number of its matching file type, for example 2 for .spf and for the
	    // new-pattern task.
	    string iconFile = Path.Combine(ApplicationSettings.Directories.ApplicationDirectory, "Dalranix.Cps.Icons.dll");

	    XElement recentFileList = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetRecentFileListV3();
	    if (recentFileList is not null)
	    {
		    RecentDocumentManager manager = new RecentDocumentManager();
		    XElement element;
			// If the stored string does not parse, the recent-files category is skipped, but the
			// tasks below are still added and refreshed.
			if (XmlHelper.TryParseXElement(recentFileList.ToString(), out element))
			{
				manager.Deserialize(recentFileList.ToString());
				if (manager.Documents.Count > 0)
				{
					lock (manager)
					{
						JumpListCustomCategory category = new JumpListCustomCategory(Phx.Translation.TranslationManager.Translation["MainWindow_JumpListCustomCategory_RecentFilesRecentFiles"].ToString());
						// Files with no extension are never added, because AddJumpListItems sits
						// inside the extension check. A file whose extension has no case in the
						// switch is still added, just without an icon reference.
						foreach (IDocumentReference document in manager.FilteredDocuments)
						{
							string file = document.Location.LocalPath;
							// The title shows the name and the full local path, and the path alone
							// is the launch argument. Choosing the entry therefore starts the
							// executable with that file.
							JumpListLink link = new JumpListLink(executible, $"{document.Name}  -  {file}")
							{
								Arguments = file
							};
							string extension = Path.GetExtension(file);
							if (!string.IsNullOrEmpty(extension))
							{
								// Lower-casing makes ".SPF" and ".spf" get the same icon here,
								// which the case-sensitive switch in Add does not do.
								switch (extension.ToLower())
								{
									case ".spf":
									case ".mdv":
									case ".simx":
										link.IconReference = new IconReference(iconFile, 2);
										break;
									case ".spfkw":
										link.IconReference = new IconReference(iconFile, 11);
										break;
									case ".spfm1":
										link.IconReference = new IconReference(iconFile, 8);
										break;
									case ".smf":
									case ".scaf":
									case ".smaf":
									case ".smfm1":
										link.IconReference = new IconReference(iconFile, 1);
										break;
									case ".slsf":
										link.IconReference = new IconReference(iconFile, 3);
										break;
									case ".slsfkw":
										link.IconReference = new IconReference(iconFile, 12);
										break;
									case ".spef":
									case ".sprf":
										link.IconReference = new IconReference(iconFile, 5);
										break;
									case ".gks":
										link.IconReference = new IconReference(iconFile, 6);
										break;
									case ".sgsf":
										link.IconReference = new IconReference(iconFile, 4);
										break;
									case ".sdpf":
										link.IconReference = new IconReference(iconFile, 9);
										break;
									case ".jac":
										link.IconReference = new IconReference(iconFile, 10);
										break;
								}

								category.AddJumpListItems(link);
							}
						}

						jumpList.AddCustomCategories(category);
					}
				}
		    }
	    }

	    // The order of the tasks is fixed. The two feature flags only insert optional entries
	    // between the fixed ones. Each argument is a dash followed by the string form of a
	    // StartOptions value.
	    List<JumpListTask> jumpListTasks = new List<JumpListTask>();
	    jumpListTasks.Add(new JumpListLink(executible, Phx.Translation.TranslationManager.Translation["MainWindow_JumpListLink_RecentFilesCreateNewPattern"].ToString())
	                      {
		                      Arguments = $"-{StartOptions.NewPattern}",
		                      IconReference = new IconReference(iconFile, 2)
	                      });
	    if (Features.IsFeatureEnabled(FeatureKind.InstructionCharts) is true)
	    {
		    jumpListTasks.Add(new JumpListLink(executible, Phx.Translation.TranslationManager.Translation["NewKwPatternCommand_Label"].ToString())
		                      {
			                      Arguments = $"-{StartOptions.NewKwPattern}",
			                      IconReference = new IconReference(iconFile, 11)
		                      });    
	    }
	    
	    if (Features.IsFeatureEnabled(FeatureKind.ActiveDesignPattern) is true)
	    {
		    jumpListTasks.Add(new JumpListLink(executible, Phx.Translation.TranslationManager.Translation["NewDesignPattern_Taskbar"].ToString())
		                      {
			                      Arguments = $"-{StartOptions.NewDesignPattern}",
			                      IconReference = new IconReference(iconFile, 9)
		                      });
	    }

	    jumpListTasks.Add(new JumpListLink(executible, Phx.Translation.TranslationManager.Translation["NewLineShape_Taskbar"].ToString())
	                      {
		                      Arguments = $"-{StartOptions.NewLineShape}",
		                      IconReference = new IconReference(iconFile, 3)
	                      });
	    if (Features.IsFeatureEnabled(FeatureKind.InstructionCharts) is true)
	    {
		    jumpListTasks.Add(new JumpListLink(executible, Phx.Translation.TranslationManager.Translation["NewLineShapeKw_Taskbar"].ToString())
		                      {
			                      Arguments = $"-{StartOptions.NewShapeKw}",
			                      IconReference = new IconReference(iconFile, 12)
		                      });
	    }

	    jumpListTasks.Add(new JumpListLink(executible, Phx.Translation.TranslationManager.Translation["NewGradingShape_Taskbar"].ToString())
	                      {
		                      Arguments = $"-{StartOptions.NewGradingShape}",
		                      IconReference = new IconReference(iconFile, 4)
	                      });
	    jumpListTasks.Add(new JumpListLink(executible, Phx.Translation.TranslationManager.Translation["NewMcJacquard_Taskbar"].ToString())
	                      {
		                      Arguments = $"-{StartOptions.NewMcJacquard}",
		                      IconReference = new IconReference(iconFile, 10)
	                      });

	    jumpList.AddUserTasks(jumpListTasks.ToArray());
	    // Refreshing is the default. It is turned off only when Start_TrackDocs exists and holds
	    // the integer 0. A missing key gives null and a missing value gives the default 1, so both
	    // keep refresh on. A registry error is swallowed and also keeps refresh on.
	    bool refresh = true;
	    try
	    {
		    string key = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced";
		    string name = "Start_TrackDocs";
		    object value = Registry.GetValue(key, name, 1);
		    if (value is int && (int)value == 0)
		    {
			    refresh = false;
		    }
	    }
	    catch
	    {
	    }

	    try
	    {
		    if (refresh)
		    {
				// A failure to refresh is only traced, so a taskbar problem never reaches the code
				// that opened or removed a file.
				jumpList.Refresh();
		    }
	    }
	    catch (Exception exception)
	    {
		    Trace.TraceError(exception.ToString());
	    }
    }
    /// <summary>
    /// Merges the parent folder of every recent file into the stored recent-location list. Folders
    /// already in the list are kept, and each new folder is added once. Nothing is written when the
    /// file list is missing or empty.
    /// </summary>
    private void UpdateLocations()
    {
	    XElement recentFileList = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetRecentFileListV3();
	    if (recentFileList is not null)
	    {
		    RecentDocumentManager manager = new RecentDocumentManager();
		    manager.Deserialize(recentFileList.ToString());
		    XElement recentLocationList = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetRecentLocationList2V2();
		    if (manager.Documents.Count > 0)
		    {
				RecentDocumentManager folderManager = new RecentDocumentManager();
				if (recentLocationList is not null)
				{
					// With no stored location list, the folder manager starts empty and the list
					// is built from scratch.
					folderManager.Deserialize(recentLocationList.ToString());
				}

				lock (folderManager)
				{
					// BeginUpdate and EndUpdate bracket every addition to the folder collection
					// made in this loop.
					folderManager.Documents.BeginUpdate();
					foreach (IDocumentReference document in manager.Documents)
					{
						// GetDirectoryName returns null for a root path such as C:\, and such
						// files add no folder.
						string location = Path.GetDirectoryName(document.Location.LocalPath);
						// A folder is looked up by Name, the same path string passed as the second
						// argument when it is added. Folders added earlier in this loop are also
						// seen, so C:\P\a.spf and C:\P\b.spf produce a single C:\P entry.
						if (location is not null && folderManager.Documents.All(document => document.Name != location))
						{
							IDocumentReference locationReference = folderManager.NotifyDocumentOpened(new Uri(location), location);
							locationReference.ImageSourceSmall = ImageLibrary.LoadBitmap("Resources/Images/Open16.png");
							locationReference.ImageSourceLarge = ImageLibrary.LoadBitmap("Resources/Images/Open32.png");
							// A new folder gets the current time, not the time its file was
							// opened.
							locationReference.LastOpenedDateTime = DateTime.Now;
							((DocumentReference) locationReference).SetValue(FrameworkElement.ToolTipProperty, location);
							locationReference.Tag = "Location";
						}
					}

					folderManager.Documents.EndUpdate();
				}

				// The whole location list is written back, including folders whose files are no
				// longer in the recent-file list.
				recentLocationList = XElement.Parse(folderManager.Serialize());
			    DependencyInjectionFactory.GetInstance<IInterProcessData>().SetRecentLocationList2V2(recentLocationList);
		    }
	    }
    }
}
