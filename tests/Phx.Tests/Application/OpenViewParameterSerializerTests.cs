/*
 * Checks how saved view elements are turned back into open-view parameters. The StateKind
 * attribute picks the single-pattern parameter type, and the id, state id, offset and duplicate
 * flag are carried over. A missing Version gives null, while another version or a foreign root
 * name still gives a parameter, but with default values. A grading view saved by its serializer
 * loads back with the same id.
 */
using System;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.UI.MainWindow.Helper;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Xunit;

namespace Phx.Tests.Application
{
  /// <summary>
  /// The main window saves its open document windows into the layout as one element per view and
  /// reopens them from it (MainWindowViewModelBase reads each element by its root name).
  /// </summary>
  public class OpenViewParameterSerializerTests
  {
    private static readonly Guid Id = new Guid("3f2504e0-4f89-11d3-9a0c-0305e82c3301");
    private static readonly Guid StateId = new Guid("0c8a37e1-7f0e-4e4c-8e57-2d1f3b0a9c11");

    /// <summary>
    /// Builds a complete V3 element under the serializer's own root name. Each test starts from it
    /// and changes or removes one attribute, so any failure comes from that one change.
    /// </summary>
    private static XElement SinglePatternView(string stateKind) =>
      new XElement(OpenRasterViewSinglePatternViewParameterSerializer.RootElementName,
        new XAttribute("StateKind", stateKind),
        new XAttribute("Version", "V3"),
        new XAttribute("SerializationId", Id),
        new XAttribute("Offset", new Position<ushort>(3, 700)),
        new XAttribute("OpenDuplicate", true),
        new XAttribute("StateId", StateId));

    [Fact]
    public void SavedSinglePatternView_ReopensAsTheViewOfItsStateKind()
    {
      // "Technic" must give the Technic parameter with all four saved values read back, not only
      // the type.
      var parameter = OpenRasterViewSinglePatternViewParameterSerializer.Load(SinglePatternView("Technic"));

      var technic = Assert.IsType<OpenRasterViewSinglePatternTechnicViewParameter>(parameter);
      Assert.Equal(Id, technic.SerializationId);
      Assert.Equal(StateId, technic.SerializationStateId);
      Assert.Equal(new Position<ushort>(3, 700), technic.Offset);
      Assert.True(technic.OpenDuplicate);
    }

    [Theory]
    [InlineData("Expanded", typeof(OpenRasterViewSinglePatternExpandedViewParameter))]
    [InlineData("PartialExpanded", typeof(OpenRasterViewSinglePatternPartlyExpandedViewParameter))]
    [InlineData("Design", typeof(OpenRasterViewSinglePatternDesignViewParameter))]
    [InlineData("NoSuchKind", typeof(OpenRasterViewSinglePatternDesignViewParameter))]
    public void StateKind_PicksTheView_UnknownKindsOpenTheDesignView(string stateKind, Type expected)
    {
      // "NoSuchKind" shares the Design row, so an unknown kind gives no exception and no null; it
      // opens the design view with the id still read.
      var parameter = OpenRasterViewSinglePatternViewParameterSerializer.Load(SinglePatternView(stateKind));

      Assert.IsType(expected, parameter);
      Assert.Equal(Id, parameter!.SerializationId);
    }

    [Fact]
    public void SinglePatternView_WithoutVersion_IsNotReopened_OfAnotherVersion_KeepsNoValues()
    {
      var element = SinglePatternView("Technic");
      // Without a Version attribute, Load gives null rather than a default parameter.
      element.Attribute("Version")!.Remove();
      Assert.Null(OpenRasterViewSinglePatternViewParameterSerializer.Load(element));

      // The same element marked V2 still loads, but only as a design view: its Technic kind, id
      // and offset are all ignored, so the id is Guid.Empty and the offset null.
      element.SetAttributeValue("Version", "V2");
      var parameter = OpenRasterViewSinglePatternViewParameterSerializer.Load(element);
      var design = Assert.IsType<OpenRasterViewSinglePatternDesignViewParameter>(parameter);
      Assert.Equal(Guid.Empty, design.SerializationId);
      Assert.Null(design.Offset);
    }

    [Fact]
    public void GradingView_SavedAndLoaded_KeepsItsId_ForeignElementsGiveDefaults()
    {
      var saved = OpenGradingViewParameterSerializer.Save(new OpenGradingViewParameter { SerializationId = Id });
      Assert.Equal(Id, OpenGradingViewParameterSerializer.Load(saved).SerializationId);

      // The root name differs from what the grading serializer writes, so even a matching version
      // and id give Guid.Empty.
      var foreign = new XElement("OpenFabricViewParameterData", new XAttribute("Version", "V1"), new XAttribute("SerializationId", Id));
      Assert.Equal(Guid.Empty, OpenGradingViewParameterSerializer.Load(foreign).SerializationId);

      // An unknown version on an element that otherwise loads also falls back to Guid.Empty.
      saved.SetAttributeValue("Version", "V9");
      Assert.Equal(Guid.Empty, OpenGradingViewParameterSerializer.Load(saved).SerializationId);
    }
  }
}
