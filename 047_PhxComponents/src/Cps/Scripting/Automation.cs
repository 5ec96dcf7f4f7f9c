/*
 * Scripting entry point that loads, creates or attaches pattern and shape data and hands it out as
 * small handle objects. Each load or create method builds the data from instances resolved through
 * DependencyInjectionFactory. It turns that data into a view model via VMFactory, stores the view
 * model under a fresh Guid in the static DataPool, and returns an automation object built from
 * that Guid alone. Pattern load and create run only in console mode, and they refuse when the pool
 * already holds a pattern collection view model. The attach methods reuse a pooled entry or take
 * the one held by the global status, and a static flag makes most calls echo themselves to the
 * console.
 */
using Phx;
using Phx.Components.Business;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using System;
using System.Text;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Phx.Components.Data;

namespace Cps.Scripting
{
    /// <summary>
    /// Maps Guid handles to view-model objects; the code here only adds entries, and the handle
    /// objects get just the key.
    /// </summary>
    sealed class DataPool : Dictionary<Guid, object>
    {
    }

    [Obfuscation(Exclude = true)]
    sealed class Automation : IAutomation
    {
        /// <summary>
        /// Static, so every Automation instance shares one pool, and the single-instance checks
        /// below scan its values by type.
        /// </summary>
        public static readonly DataPool DataPool = new DataPool();

        /// <summary>
        /// Resolved once when the type initializes and reused for every view model built in this
        /// class.
        /// </summary>
        public static readonly IFactory VMFactory = DependencyInjectionFactory.GetInstance<IFactory>();

        /// <summary>
        /// The setter is private, so only SetLogging changes it, and the flag affects every
        /// instance at once.
        /// </summary>
        public static bool IsLog { get; private set; }

        void IAutomation.SetLogging(bool isLogging)
        {
            IsLog = isLogging;
            // The confirmation line is printed whether logging was switched on or off.
            Console.WriteLine("Logging " + (IsLog ? "ON" : "OFF"));
        }

        bool IAutomation.GetLogging()
        {
            return IsLog;
        }

        string IAutomationBase.Help()
        {
            // The help text lists IAutomation's members, not this class's.
            return HelpByRefelection<IAutomation>();
        }

        IVersionInfoAutomation IAutomation.GetVersionInfo()
        {
            // A new object is returned on each call and nothing is added to the pool.
            return new VersionInfoAutomation();
        }

        IProjectAutomation IAutomation.LoadPattern(string filename)
        {
            if (IsLog) Console.WriteLine("IAutomation.LoadPattern( " + filename + " )");

            // The mode check comes first, so a call in UI mode throws before the pool is
            // inspected.
            if (!ScriptingHostStub.IsConsoleMode)
                throw new NotSupportedException("Not allowed in UI mode");

            // Any pooled pattern collection view model blocks this, including one added by
            // AttachPattern or either create method.
            if (DataPool.Any(a => a.Value is IPatternCollectionViewModel)) throw new NotSupportedException("Only one instance allowed.");

            // The timing covers the file load plus template loading, and it is printed on success
            // even when logging is off.
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();

            IPatternCollection patterns = DependencyInjectionFactory.GetInstance<IPatternCollection>();
            bool ok = patterns.LoadFile(filename);
            if (ok)
            {
                var manager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
                // Templates are loaded from the freshly loaded collection before its view model is
                // built.
                manager.LoadTemplates(patterns);

                stopwatch.Stop();
                Console.WriteLine($"Time: {stopwatch.ElapsedMilliseconds} ms");


                var id = Guid.NewGuid();
                // Only the PatternCollectionViewModel part of the project view model is pooled;
                // its Guid is the handle ProjectAutomation works through.
                DataPool[id] = VMFactory.GetPatternProjectDataViewModel(patterns.PatternProject).PatternCollectionViewModel;
                return new ProjectAutomation(id);
            }

            // On a failed load nothing is pooled, and the caller gets an exception rather than
            // null.
            throw new InvalidProgramException("load failed");
        }

        IProjectAutomation IAutomation.AttachPattern()
        {
            // On a dictionary with no match, FirstOrDefault yields a default pair whose Key is
            // Guid.Empty, which is what the next test detects.
            var patternPool = DataPool.FirstOrDefault(a => a.Value is IPatternCollectionViewModel);

            // An already pooled pattern is reused, so repeated attaches return handles to the same
            // entry; unlike LoadPattern there is no console-mode check here.
            if (patternPool.Key != Guid.Empty)
            {
                return new ProjectAutomation(patternPool.Key);
            }

            var status = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            // With nothing pooled, the view model currently held by the global status is pooled;
            // if there is none, the result is null, not an exception.
            if (status.PatternProjectDataViewModel != null)
            {
                var id = Guid.NewGuid();
                DataPool[id] = status.PatternProjectDataViewModel.PatternCollectionViewModel;
                return new ProjectAutomation(id);
            }
            else
            {
                return null;
            }
        }

        // Automation.CreatePattern
        IProjectAutomation IAutomation.CreatePattern(int width, int height)
        {
            if (IsLog) Console.WriteLine("IAutomation.CreatePattern( " + $"{width}, {height}" + " )");

            if (!ScriptingHostStub.IsConsoleMode)
                throw new NotSupportedException("Not allowed in UI mode");

            if (DataPool.Any(a => a.Value is IPatternCollectionViewModel)) throw new NotSupportedException("Only one instance allowed.");

            IPatternCollection patterns = DependencyInjectionFactory.GetInstance<IPatternCollection>();
            var orderManagement = DependencyInjectionFactory.GetInstance<IOrderManagement>();
            // The next pattern number is fetched from inter-process data, and the init info is
            // passed by ref so order management can update it.
            var initInfo = new PatternDataInitInfo { SelectedFabricType = FabricType.FullyFashion, IncreasedNextPatternNumber = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetIncreasedNextPatternNumber() };
            orderManagement.InitNewPatternData(patterns, ref initInfo);

            // To match CreateOrder
            patterns.MachineData.Init(255, 8, 8, Phx.Components.Data.PatternData.Machine.SetupType.Setup2, false, 0, true);
            // width becomes NrOfNeedles and height becomes NrOfRows, so CreatePattern(100, 50)
            // asks for 50 rows of 100 needles; the values are passed on unchecked.
            var creatingInfo = new SinglePatternCreatingInfo {
                NrOfRows = height,
                NrOfNeedles = width,
                SinglePatternFilling = { 
                    DefaultColorIndex = new Key16(4),
                    DefaultNeedleData = new UnionKeKeyOrId(Phx.Components.Data.ConstantId.DefaultNeedleActionId)
                },
                CombUsage = CombUsage.None,
                UseClamp = false,
                UsePickupAfterPressOff = false,
                IsCombThreadModule = false,
                IsClampingAtCastOff = false,
                StartData = DependencyInjectionFactory.GetInstance<Phx.Components.Data.PatternData.Start.IStartData>(),
                UseStart = false,
                SelectedFabricType = FabricType.FullyFashion,
                SelectedKnittingTechnology = KnittingTechnology.AllNeedles
            };

            ISinglePatternData createdPattern;
            OrderErrorCode rtnCode = orderManagement.CreateFirstOrderWithNewSinglePattern(patterns, ref creatingInfo, out createdPattern);
            // Any code other than Ok throws a generic Exception, and the pool is left untouched.
            if(OrderErrorCode.Ok != rtnCode) throw new Exception($"Failed to create pattern.");

            var id = Guid.NewGuid();
            DataPool[id] = VMFactory.GetPatternProjectDataViewModel(patterns.PatternProject).PatternCollectionViewModel;
            return new ProjectAutomation(id);
        }

        // Automation.CreatePatternFromImage
        IProjectAutomation IAutomation.CreatePatternFromImage(string filename)
        {
            if (IsLog) Console.WriteLine("IAutomation.CreatePatternFromImage( " + filename + " )");

            if (!ScriptingHostStub.IsConsoleMode)
                throw new NotSupportedException("Not allowed in UI mode");

            if (DataPool.Any(a => a.Value is IPatternCollectionViewModel)) throw new NotSupportedException("Only one instance allowed.");

            IPatternCollection patterns = DependencyInjectionFactory.GetInstance<IPatternCollection>();
            var orderManagement = DependencyInjectionFactory.GetInstance<IOrderManagement>();
            // Same initialization as CreatePattern, so both start from a fresh collection with the
            // next pattern number.
            var initInfo = new PatternDataInitInfo { SelectedFabricType = FabricType.FullyFashion, IncreasedNextPatternNumber = DependencyInjectionFactory.GetInstance<IInterProcessData>().GetIncreasedNextPatternNumber() };
            orderManagement.InitNewPatternData(patterns, ref initInfo);

            var templateManger = DependencyInjectionFactory.GetInstance<ITemplateManager>();

            var imageAlgorithm = DependencyInjectionFactory.GetInstance<IImageToPatternElement>();
            // The converter and the template manager both get the color table of the freshly
            // initialized project before the image is read.
            imageAlgorithm.Init(patterns.PatternProject.TableColor);

            templateManger.LoadSpezificTemplate(patterns.PatternProject.TableColor);
            // new Uri needs an absolute path or URI; a relative filename makes the constructor
            // throw UriFormatException.
            bool ok = imageAlgorithm.LoadImage(new Uri(filename)) == ImageToPatternElementResult.Success;
            if (ok)
            {
                // A null conversion result falls through to return null, whereas a failed order
                // creation below throws.
                var patternElementData = imageAlgorithm.ConvertImage();

                if (patternElementData != null)
                {
                    // To match CreateOrder
                    patterns.MachineData.Init(255, 8, 8, Phx.Components.Data.PatternData.Machine.SetupType.Setup2, false, 0, true);

                    // The dimensions come from the converted image's state data, so the new
                    // pattern matches the image's row and needle counts.
                    var creatingInfo = new SinglePatternCreatingInfo {
                        NrOfRows = patternElementData.StateData.NrOfRows,
                        NrOfNeedles = patternElementData.StateData.NrOfNeedles,
                        SinglePatternFilling = { 
                            DefaultColorIndex = new Key16(4),
                            DefaultNeedleData = new UnionKeKeyOrId(Phx.Components.Data.ConstantId.DefaultNeedleActionId)
                        },
                        CombUsage = CombUsage.None,
                        UseClamp = false,
                        UsePickupAfterPressOff = false,
                        IsCombThreadModule = false,
                        IsClampingAtCastOff = false,
                        StartData = DependencyInjectionFactory.GetInstance<Phx.Components.Data.PatternData.Start.IStartData>(),
                        UseStart = false,
                        SelectedFabricType = FabricType.FullyFashion,
                        SelectedKnittingTechnology = KnittingTechnology.AllNeedles
                    };

                    ISinglePatternData createdPattern;
                    OrderErrorCode rtnCode = orderManagement.CreateFirstOrderWithNewSinglePattern(patterns, ref creatingInfo, out createdPattern);
                    if(OrderErrorCode.Ok != rtnCode) throw new Exception($"Failed to create pattern.");

                    // The converted element itself is also added to the project's element
                    // collection.
                    patterns.PatternProject.PatternElementCollection.AddPatternElement(patternElementData);

                    // Copy needles data by needle index
                    foreach (IRowData srcRow in patternElementData.StateData.Rows)
                    {
                        // Rows are matched by RowIndex into the design state of the first single
                        // pattern of the first order, which is the one just created.
                        var destRow = patterns.Orders.First().SinglePatterns.First().DesignState.GetRowByIndex(srcRow.RowIndex);
                        // Only the front and rear color index kinds are copied; the source's other
                        // needle data kinds are not transferred.
                        destRow.Set(NeedleDataKind.ColorIndexFront,
                            (INeedleDataBaseRw)srcRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable());
                        destRow.Set(NeedleDataKind.ColorIndexRear, 
                            (INeedleDataBaseRw)srcRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable());
                    }

                    var id = Guid.NewGuid();
                    DataPool[id] = VMFactory.GetPatternProjectDataViewModel(patterns.PatternProject).PatternCollectionViewModel;
                    return new ProjectAutomation(id);
                }
            }

            // Null means the image load failed or the conversion returned nothing.
            return null;
        }

        ILineShapeAutomation IAutomation.LoadShape(string filename)
        {
            if (IsLog) Console.WriteLine("IAutomation.LoadShape( " + filename + " )");

            // There is no console-mode or single-instance check, so each successful call pools
            // another shape collection view model.
            IShapeCollection shapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollection>();
            bool ok = shapeCollection.LoadFile(filename);
            if (ok)
            {
                IShapeCollectionViewModel shapePool = VMFactory.GetPatternProjectDataViewModel(shapeCollection.PatternProject).ShapeCollectionViewModel;
                var id = Guid.NewGuid();
                DataPool[id] = shapePool;
                return new LineShapeAutomation(id);
            }

            return null;
        }

        IGradingShapeAutomation IAutomation.LoadGradingShape(string filename)
        {
            if (IsLog) Console.WriteLine("IAutomation.LoadGradingShape( " + filename + " )");

            // Same flow as LoadShape, but it resolves the grading collection type and returns a
            // GradingShapeAutomation handle.
            IShapeCollection shapeCollection = DependencyInjectionFactory.GetInstance<IShapeCollectionGrading>();
            bool ok = shapeCollection.LoadFile(filename);
            if (ok)
            {
                IShapeCollectionViewModel shapePool = VMFactory.GetPatternProjectDataViewModel(shapeCollection.PatternProject).ShapeCollectionViewModel;
                var id = Guid.NewGuid();
                DataPool[id] = shapePool;
                return new GradingShapeAutomation(id);
            }

            return null;
        }

        ILineShapeAutomation IAutomation.AttachShape()
        {
            if (IsLog) Console.WriteLine("IAutomation.AttachShape()");


            var status = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            // Unlike AttachPattern, the global status is checked first, so with no status project
            // this returns null even when a shape view model is pooled.
            if (status.PatternProjectDataViewModel != null)
            {
                // This matches any pooled shape collection view model, including ones added by
                // LoadShape or LoadGradingShape.
                var shapePool = DataPool.FirstOrDefault(a => a.Value is IShapeCollectionViewModel);
                if (shapePool.Key != Guid.Empty)
                {
                    return new LineShapeAutomation(shapePool.Key);
                }

                var id = Guid.NewGuid();
                DataPool[id] = status.PatternProjectDataViewModel.ShapeCollectionViewModel;
                return new LineShapeAutomation(id);
            }

            return null;
        }

        /// <summary>
        /// Builds one line per method or property of T: a kind-and-type column padded to the widest
        /// entry, then the name and a signature suffix. The three lists stay index-aligned because
        /// each branch adds to all of them or to none.
        /// </summary>
        public static string HelpByRefelection<T>() where T : IAutomationBase
        {
            StringBuilder sb = new StringBuilder();
            // On an interface type, GetMembers returns only the members it declares itself, so
            // members inherited from base interfaces are not listed.
            MemberInfo[] members = typeof(T).GetMembers();
            List<string> types = new List<string>();
            List<string> nams = new List<string>();
            List<string> suffixes = new List<string>();
            // Ordering by the MemberTypes value puts methods (8) before properties (16).
            foreach (MemberInfo mi in members.OrderBy(a=>a.MemberType))
            {
                switch (mi.MemberType)
                {
                    case MemberTypes.Method:
                        {
                            MethodInfo pi = (MethodInfo)mi;
                            // Uses the return type's short Name, so a void method shows as "M:
                            // Void".
                            string rtnType = pi.ReturnParameter?.ParameterType.Name ?? "Void";
                            // Special-name methods such as property accessors are skipped, so each
                            // property appears once, through the Property branch.
                            if (!pi.IsSpecialName)
                            {
                                types.Add("M: " + rtnType);
                                nams.Add(pi.Name);
                                StringBuilder raw = new StringBuilder("(");
                                bool bFirst = true;
                                foreach (var param in pi.GetParameters())
                                {
                                    if (!bFirst) { raw.Append(", "); }
                                    else bFirst = false;
                                    // A method taking one string named filename gets the suffix
                                    // "(String filename)".
                                    raw.Append($"{param.ParameterType.Name} {param.Name}");
                                }
                                raw.Append(")");
                                suffixes.Add(raw.ToString());
                            }
                            break;
                        }
                    case MemberTypes.Property:
                        {
                            PropertyInfo pi = (PropertyInfo)mi;
                            types.Add("P: " + pi.PropertyType.Name);
                            nams.Add(pi.Name);
                            // A read-only property yields " { get; }", and a read-write one yields
                            // " { get; set; }".
                            StringBuilder raw = new StringBuilder(" {");
                            if (pi.CanRead)
                            {
                                raw.Append(" get;");
                            }
                            if (pi.CanWrite)
                            {
                                raw.Append(" set;");
                            }
                            suffixes.Add(raw.ToString() + " }");
                            break;
                        }
                }
            }

            for (int i = 0; i < types.Count; i++)
            {
                // The column width is the longest type entry. If that were "M: IProjectAutomation"
                // (21 characters), the format would be "{0,-21}", so "M: Void" gets 14 trailing
                // spaces before the separating space.
                string typeNameFormat = string.Format($"{{0,-{types.Max(a => a.Length)}}}", types[i]);
                sb.AppendLine($"{typeNameFormat} {nams[i]}{suffixes[i]}");
            }

            return sb.ToString();
        }
    }
}
