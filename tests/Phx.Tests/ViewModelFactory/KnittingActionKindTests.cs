/*
 * Defines a minimal Element subclass of KnittingActionViewModelBase in which every abstract member
 * returns a fixed value, except KnittingActionKind, which returns the kind given to its
 * constructor. The theory checks that IsRepositoryElement and IsLocalElement of the base class
 * depend on that kind alone. The two repository kinds count as repository elements and the two
 * local kinds as local ones, and the two flags are opposite for each of the four kinds.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using Xunit;

namespace Phx.Tests.ViewModelFactory
{
  // The knitting element service opens an element of the repository collection differently from
  // one of the pattern: the element's kind tells which of the two it is.
  public class KnittingActionKindTests
  {
    private sealed class Element : KnittingActionViewModelBase
    {
      /// <summary>
      /// The kind is the only value that differs between test cases.
      /// </summary>
      private readonly KnittingActionKind kind;

      public Element(KnittingActionKind kind) => this.kind = kind;

      public override string Name => "element";
      public override UnionKeKeyOrId KeyOrId => default;
      public override bool IsFirmware => false;
      public override bool IsFileVersionIncompatible => false;
      public override bool IsFromDb => false;
      public override bool IsJacquardSymbol => false;
      public override IPatternProjectDataViewModel PatternProjectDataViewModel => null;
      public override bool IsHidden => false;
      public override KnittingActionKind KnittingActionKind => kind;
      public override IKnittingActionFolderViewModel ParentFolder { get; set; }
      public override void Cleanup() { }
    }

    [Theory]
    [InlineData(KnittingActionKind.RepositoryKnittingElement, true)]
    [InlineData(KnittingActionKind.RepositoryColorArrangement, true)]
    [InlineData(KnittingActionKind.LocalKnittingElement, false)]
    [InlineData(KnittingActionKind.LocalColorArrangeElement, false)]
    public void RepositoryKindsAreRepositoryElements_LocalKindsAreLocal(KnittingActionKind kind, bool fromRepository)
    {
      var element = new Element(kind);

      // For each kind, exactly one of the two flags is true.
      Assert.Equal(fromRepository, element.IsRepositoryElement);
      Assert.Equal(!fromRepository, element.IsLocalElement);
    }
  }
}
