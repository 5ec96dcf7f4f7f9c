/*
 * Lets scripts work with a shape collection that is stored in the shared automation data pool.
 * Each wrapper holds only a Guid and looks its view model up in Automation.DataPool on every
 * access, so it always reflects whatever that entry holds at the time. Select and SelectAll find
 * the view model for each shape inside the shape sizes, register it under a new Guid and hand
 * scripts SingleShapeAutomation wrappers. MakePattern reads those wrappers back through the pool
 * to collect fabric piece keys, then registers the resulting pattern in the same way.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cps.Scripting
{
    /// <summary>
    /// Line shape automation
    /// </summary>
    class LineShapeAutomation : Scripting.ILineShapeAutomation
    {
        /// <summary>
        /// Key into Automation.DataPool; the view model itself is never cached, so replacing or
        /// clearing the pool entry changes what every member sees.
        /// </summary>
        private readonly Guid id;
        internal LineShapeAutomation(System.Guid id) => this.id = id;
        string Scripting.IAutomationBase.Help() => Scripting.Automation.HelpByRefelection<ILineShapeAutomation>();

        /// <summary>
        /// Gets the shape collection view model.
        /// </summary>
        /// <value>
        /// The shape collection view model.
        /// </value>
        private IShapeCollectionViewModel ShapeCollectionViewModel => Automation.DataPool[this.id] as IShapeCollectionViewModel;

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        /// <exception cref="System.Exception">Attached to pattern</exception>
        string ILineShapeAutomation.Name
        {
            // Metadata is readable only while the collection is not attached to a pattern project;
            // once attached, reading throws. With no view model, the null-conditional chain makes
            // PatternProject null, so the getter returns null instead of throwing.
            get { if (this.ShapeCollectionViewModel?.ShapeCollection.PatternProject == null) return this.ShapeCollectionViewModel?.MetaDataViewModel.Name; else throw new Exception("Attached to pattern"); }
            set
            {
                // Without a view model in the pool the assignment is silently dropped; otherwise
                // the same attachment rule as the getter applies.
                if (this.ShapeCollectionViewModel != null)
                {
                    if (this.ShapeCollectionViewModel?.ShapeCollection.PatternProject == null) this.ShapeCollectionViewModel.MetaDataViewModel.Name = value;
                    else throw new Exception("Attached to pattern");
                }
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        /// <exception cref="System.Exception">Attached to pattern</exception>
        string ILineShapeAutomation.Description
        {
            // Same rule as Name: null when there is no view model, an exception when the
            // collection is attached to a pattern project.
            get { if (this.ShapeCollectionViewModel?.ShapeCollection.PatternProject == null) return this.ShapeCollectionViewModel?.MetaDataViewModel.Description; else throw new Exception("Attached to pattern"); }
            set
            {
                if (this.ShapeCollectionViewModel != null)
                {
                    if (this.ShapeCollectionViewModel?.ShapeCollection.PatternProject == null) this.ShapeCollectionViewModel.MetaDataViewModel.Description = value;
                    else throw new Exception("Attached to pattern");
                }
            }
        }

        /// <summary>
        /// Selects the single shape with the given key.
        /// </summary>
        /// <returns></returns>
        ISingleShapeAutomation ILineShapeAutomation.Select(SingleShapeClass kind, ushort key)
        {
            if (Scripting.Automation.IsLog) Console.WriteLine($"ILineShapeAutomation.Select( {kind}, {key} )");
            if (this.ShapeCollectionViewModel != null)
            {
                // The kind argument plays no part in the lookup; the first single shape across all
                // groups whose key matches wins.
                var sshd = this.ShapeCollectionViewModel.ShapeCollection.GetSingleShapesOfAllGroups().FirstOrDefault(a => a.Key.Key == key);
                ISingleShapeDataViewModel? singleShape = null;
                // The shape data is matched by reference against each shape size's view models,
                // and the search stops at the first size that contains it.
                foreach (var shapeSize in this.ShapeCollectionViewModel.ShapeSizeCollection)
                {
                    singleShape = shapeSize.SingleShapeCollection.FirstOrDefault(itm => itm.SingleShape == sshd);
                    if (singleShape != null)
                        break;
                }

                if (singleShape == null)
                    throw new ArgumentException("No SingleShape found", nameof(key));
                
                // A fresh Guid per call means that selecting the same shape twice creates two pool
                // entries and two independent wrappers.
                var id = Guid.NewGuid();
                Scripting.Automation.DataPool[id] = singleShape;

                return new SingleShapeAutomation(id);
            }
            // Returns null rather than throwing when the pool entry is missing or is not a shape
            // collection view model.
            return null;
        }

        /// <summary>
        /// Selects all.
        /// </summary>
        /// <returns></returns>
        ISingleShapeAutomation[] ILineShapeAutomation.SelectAll(SingleShapeClass kind)
        {
            if (Scripting.Automation.IsLog) Console.WriteLine($"ILineShapeAutomation.SelectAll( {kind} )");
            // Select is lazy, so ToArray forces every shape to be registered in the pool before
            // the method returns. The result is null when there is no view model, and kind is only
            // logged.
            return this.ShapeCollectionViewModel?.ShapeCollection.GetSingleShapesOfAllGroups().Select(singleShape =>
            {
                var id = Guid.NewGuid();
                ISingleShapeDataViewModel? singleShapeVM = null;
                foreach (var shapeSize in this.ShapeCollectionViewModel.ShapeSizeCollection)
                {
                    singleShapeVM = shapeSize.SingleShapeCollection.FirstOrDefault(itm => itm.SingleShape == singleShape);
                    if (singleShapeVM != null)
                        break;
                }
                // The entry is written even when no size contains the shape; in that case the pool
                // holds null and the wrapper resolves to nothing.
                Scripting.Automation.DataPool[id] = singleShapeVM;
                return new Scripting.SingleShapeAutomation(id);
            }).ToArray();
        }

        /// <summary>
        /// Makes the pattern.
        /// </summary>
        /// <param name="singleShapes">The single shapes.</param>
        /// <param name="useClamp">if set to <c>true</c> [use clamp].</param>
        /// <param name="isClampingAtCastOff">if set to <c>true</c> [is clamping at cast off].</param>
        /// <returns></returns>
        Scripting.IProjectAutomation ILineShapeAutomation.MakePattern(Scripting.ISingleShapeAutomation[] singleShapes, bool useClamp, bool isClampingAtCastOff)
        {
            if (Scripting.Automation.IsLog) Console.WriteLine($"ILineShapeAutomation.MakePattern( {singleShapes}, {useClamp}, {isClampingAtCastOff} )");
            if (this.ShapeCollectionViewModel != null)
            {
                var create = Phx.DependencyInjectionFactory.GetInstance<IShapeToPattern>();
                create.ShapeData = this.ShapeCollectionViewModel.ShapeCollection;
                create.CombAndClampData.UseClamp = useClamp;
                create.CombAndClampData.IsClampingAtCastOff = isClampingAtCastOff;
                // The converter's inputs are set before this check, but a project of any kind
                // other than GradingShapes throws before any pieces are collected.
                if (create.ShapeData.PatternProject.ProjectKind != PatternProjectKind.GradingShapes) throw new NotSupportedException("Must be a grading shape");
                var fabricPieces = new List<Phx.Components.Data.Key16>();
                // Each element is cast to SingleShapeAutomation, so another implementation of the
                // interface throws InvalidCastException, and a null element throws on the Id
                // access. Elements whose pool entry no longer holds a single-shape view model are
                // skipped.
                foreach (SingleShapeAutomation singleShape in singleShapes)
                {
                    if (Scripting.Automation.DataPool[singleShape.Id] is ISingleShapeDataViewModel singleShapeVM)
                    {
                        fabricPieces.Add(singleShapeVM.SingleShape.FabricPieceKey);
                    }
                }
                
                // Pieces are passed in the order of the input array, duplicates included. A null
                // result from the converter makes this method return null.
                // The pattern's machine is set up as Automation.CreatePatternFromImage sets its own.
                var machineData = Phx.DependencyInjectionFactory.GetInstance<Phx.Components.Data.PatternData.Machine.IMachineData>();
                machineData.Init(255, 8, 8, Phx.Components.Data.PatternData.Machine.SetupType.Setup2, false, 0, true);
                var pattern = create.CreatePatternFromShape(fabricPieces.ToArray(), machineData);
                if (pattern != null)
                {
                    var id = Guid.NewGuid();
                    // Scripts can reach the new pattern only through this pool entry and the
                    // ProjectAutomation wrapper that refers to it.
                    Scripting.Automation.DataPool[id] = pattern;
                    return new ProjectAutomation(id);
                }
            }
            return null;
        }
    }
}
