// Stand-in for devDept.Eyeshot: blocks (named lists of entities), layers, their keyed collections,
// the entity list of a model, the work units run by a model, and the viewport toolbar buttons.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using devDept.Eyeshot.Entities;

namespace devDept.Eyeshot
{
    public class EntityList : List<Entity>
    {
        /// <summary>Recomputes the entities' display data; the stand-in keeps none.</summary>
        public void Regen()
        {
        }

        /// <summary>Adds the entity on the given layer with its own colour.</summary>
        public void Add(Entity entity, string layerName, System.Drawing.Color color)
        {
            entity.LayerName = layerName;
            entity.Color = color;
            entity.ColorMethod = colorMethodType.byEntity;
            Add(entity);
        }
    }

    public class Block
    {
        public Block(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public EntityList Entities { get; } = new EntityList();

        /// <summary>Applied to the block's entities by the callers, then reset.</summary>
        public devDept.Geometry.Transformation Transformation { get; set; } = new devDept.Geometry.Transformation();

        /// <summary>The key of the block in a keyed collection: its name.</summary>
        public string GetKey() => Name;

        public override string ToString() => Name;
    }

    public class Layer
    {
        public Layer(string name)
        {
            Name = name;
        }

        public Layer(string name, System.Drawing.Color color) : this(name)
        {
            Color = color;
        }

        public string Name { get; set; }

        public System.Drawing.Color Color { get; set; } = System.Drawing.Color.Black;

        public bool Visible { get; set; } = true;

        public float LineWeight { get; set; } = 1;

        /// <summary>The key of the layer in a keyed collection: its name.</summary>
        public string GetKey() => Name;

        public override string ToString() => Name;
    }

    public class BlockKeyedCollection : KeyedCollection<string, Block>
    {
        public BlockKeyedCollection() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public BlockKeyedCollection(IEnumerable<Block> blocks) : this()
        {
            AddRange(blocks);
        }

        protected override string GetKeyForItem(Block item) => item.Name;

        public void AddRange(IEnumerable<Block> blocks)
        {
            foreach (var block in blocks) Add(block);
        }
    }

    public class LayerKeyedCollection : KeyedCollection<string, Layer>
    {
        public LayerKeyedCollection() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        protected override string GetKeyForItem(Layer item) => item.Name;

        public void AddRange(IEnumerable<Layer> layers)
        {
            foreach (var layer in layers) Add(layer);
        }
    }

    public enum workUnitStatus
    {
        NotStarted,
        Running,
        Completed,
        Failed,
        Cancelled,
    }

    /// <summary>A job a model runs in the background (reading or writing a file); the model raises WorkCompleted or WorkFailed.</summary>
    public abstract class WorkUnit
    {
        public workUnitStatus Status { get; protected set; } = workUnitStatus.NotStarted;

        public string Log { get; protected set; } = string.Empty;

        public TimeSpan ExecutionTime { get; private set; }

        /// <summary>The exception that made the work fail.</summary>
        internal Exception Failure { get; private set; }

        protected abstract void DoWork();

        internal Task RunAsync() => Task.Run(() =>
        {
            var watch = Stopwatch.StartNew();
            Status = workUnitStatus.Running;
            try
            {
                DoWork();
                Status = workUnitStatus.Completed;
            }
            catch (Exception ex)
            {
                Log += ex.ToString();
                Failure = ex;
                Status = workUnitStatus.Failed;
            }
            ExecutionTime = watch.Elapsed;
        });
    }

    public class WorkCompletedEventArgs : EventArgs
    {
        public WorkCompletedEventArgs(WorkUnit workUnit)
        {
            WorkUnit = workUnit;
        }

        public WorkUnit WorkUnit { get; }
    }

    public class WorkFailedEventArgs : EventArgs
    {
        public WorkFailedEventArgs(WorkUnit workUnit, Exception exception)
        {
            WorkUnit = workUnit;
            Exception = exception;
        }

        public WorkUnit WorkUnit { get; }

        /// <summary>The message of the failure.</summary>
        public string Error => Exception?.Message;

        public Exception Exception { get; }
    }

    /// <summary>An entity that was selected or deselected.</summary>
    public class SelectedItem
    {
        public SelectedItem(Entities.Entity item)
        {
            Item = item;
        }

        public Entities.Entity Item { get; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IList<SelectedItem> addedItems, IList<SelectedItem> removedItems)
        {
            AddedItems = addedItems;
            RemovedItems = removedItems;
        }

        public IList<SelectedItem> AddedItems { get; }

        public IList<SelectedItem> RemovedItems { get; }
    }

    public class ToolBarButton
    {
        public string Name { get; set; }

        public string ToolTipText { get; set; }

        public bool Visible { get; set; } = true;
    }

    public class MagnifyingGlassToolBarButton : ToolBarButton
    {
    }

    public class ZoomWindowToolBarButton : ToolBarButton
    {
    }

    public class PanToolBarButton : ToolBarButton
    {
    }

    public class ZoomFitToolBarButton : ToolBarButton
    {
    }

    public class ToolBar
    {
        public enum positionType
        {
            HorizontalTopLeft,
            HorizontalTopCenter,
            HorizontalTopRight,
            BottomLeft,
            BottomCenter,
            BottomRight,
        }

        /// <summary>
        /// The stub keeps only the position, the default flag, the buttons and the background
        /// colour, and drops the spacing, padding, transparency, border colour and border
        /// thickness, which the library's toolbar uses to lay out and draw itself in the viewport.
        /// </summary>
        public ToolBar(positionType position, bool isDefault, ObservableCollection<ToolBarButton> buttons,
            int spacing, int padding, System.Drawing.Color backgroundColor, int transparency, System.Drawing.Color borderColor, int borderThickness)
        {
            Position = position;
            IsDefault = isDefault;
            Buttons = buttons;
            BackgroundColor = backgroundColor;
        }

        public positionType Position { get; }

        public bool IsDefault { get; }

        public ObservableCollection<ToolBarButton> Buttons { get; }

        public System.Drawing.Color BackgroundColor { get; set; }

        public bool Contains(ToolBarButton button) => Buttons.Contains(button);
    }
}
