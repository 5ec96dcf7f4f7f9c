// Stand-in for Microsoft.WindowsAPICodePack.Taskbar: the application's jump list (custom categories
// and user tasks, handed to the WPF jump list on Refresh) and the taskbar progress state.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.WindowsAPICodePack.Shell;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public interface IJumpListItem
    {
        string Path { get; set; }
    }

    public abstract class JumpListTask
    {
        internal abstract System.Windows.Shell.JumpItem ToJumpItem(string category);
    }

    public class JumpListLink : JumpListTask, IJumpListItem
    {
        public JumpListLink(string pathValue, string titleValue)
        {
            Path = pathValue;
            Title = titleValue;
        }

        public string Path { get; set; }

        public string Title { get; set; }

        public string Arguments { get; set; }

        public string WorkingDirectory { get; set; }

        public IconReference IconReference { get; set; }

        internal override System.Windows.Shell.JumpItem ToJumpItem(string category) => new System.Windows.Shell.JumpTask
        {
            ApplicationPath = Path,
            Title = Title,
            Arguments = Arguments,
            WorkingDirectory = WorkingDirectory,
            IconResourcePath = IconReference.ModuleName,
            IconResourceIndex = IconReference.ResourceId,
            CustomCategory = category,
        };
    }

    public class JumpListCustomCategory
    {
        internal readonly List<IJumpListItem> Items = new List<IJumpListItem>();

        public JumpListCustomCategory(string categoryName)
        {
            Name = categoryName;
        }

        public string Name { get; set; }

        public void AddJumpListItems(params IJumpListItem[] items)
        {
            Items.AddRange(items);
        }
    }

    public class JumpList
    {
        private readonly List<JumpListCustomCategory> categories = new List<JumpListCustomCategory>();
        private readonly List<JumpListTask> tasks = new List<JumpListTask>();

        private JumpList()
        {
        }

        public static JumpList CreateJumpList() => new JumpList();

        public void AddCustomCategories(params JumpListCustomCategory[] customCategories)
        {
            categories.AddRange(customCategories);
        }

        public void AddUserTasks(params JumpListTask[] userTasks)
        {
            tasks.AddRange(userTasks);
        }

        /// <summary>Writes the categories and tasks to the taskbar jump list of the running application.</summary>
        public void Refresh()
        {
            var list = new System.Windows.Shell.JumpList();
            // Only the JumpListTask items of each category are written here, and any other
            // IJumpListItem is dropped. The library's jump list also shows shell items added to a
            // custom category.
            foreach (var category in categories)
                foreach (var item in category.Items.OfType<JumpListTask>())
                    list.JumpItems.Add(item.ToJumpItem(category.Name));
            foreach (var task in tasks) list.JumpItems.Add(task.ToJumpItem(null));
            System.Windows.Shell.JumpList.SetJumpList(Application.Current, list);
            list.Apply();
        }
    }

    public enum TaskbarProgressBarState
    {
        NoProgress = 0,
        Indeterminate = 1,
        Normal = 2,
        Error = 4,
        Paused = 8,
    }

    /// <summary>The taskbar button of the main window; its progress state goes to the WPF taskbar item info.</summary>
    public class TaskbarManager
    {
        private static readonly TaskbarManager instance = new TaskbarManager();

        private TaskbarManager()
        {
        }

        public static TaskbarManager Instance => instance;

        public void SetProgressState(TaskbarProgressBarState state)
        {
            // With no WPF application or main window the call does nothing here. Otherwise the
            // state goes through that window's TaskbarItemInfo on its dispatcher, whereas the
            // library works on the process's main window handle.
            var application = Application.Current;
            if (application == null) return;
            application.Dispatcher.Invoke(() =>
            {
                var window = application.MainWindow;
                if (window == null) return;
                window.TaskbarItemInfo ??= new System.Windows.Shell.TaskbarItemInfo();
                window.TaskbarItemInfo.ProgressState = state switch
                {
                    TaskbarProgressBarState.Indeterminate => System.Windows.Shell.TaskbarItemProgressState.Indeterminate,
                    TaskbarProgressBarState.Normal => System.Windows.Shell.TaskbarItemProgressState.Normal,
                    TaskbarProgressBarState.Error => System.Windows.Shell.TaskbarItemProgressState.Error,
                    TaskbarProgressBarState.Paused => System.Windows.Shell.TaskbarItemProgressState.Paused,
                    _ => System.Windows.Shell.TaskbarItemProgressState.None,
                };
            });
        }
    }
}
