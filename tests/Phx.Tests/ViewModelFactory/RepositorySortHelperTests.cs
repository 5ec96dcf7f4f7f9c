using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Phx.Components.Data;
using Phx.Components.Data.Repository;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using Xunit;

namespace Phx.Tests.ViewModelFactory
{
  // A repository folder sorted by object size puts wider items first, whichever side of the
  // comparison a module or a pattern element stands on. The folder is built without its
  // constructor (that one registers its lists with WPF) and reads its sort setting from a proxy
  // directory; the module and pattern element are repository items with their metadata set.
  public class RepositorySortHelperTests
  {
    [Fact]
    public void ObjectSize_OrdersModuleAndPatternElementBothWays()
    {
      var folder = (KnittingActionRepositoryFolderViewModel)RuntimeHelpers.GetUninitializedObject(typeof(KnittingActionRepositoryFolderViewModel));
      typeof(KnittingActionRepositoryFolderViewModel).GetProperty("RepositoryDirectory")!.SetValue(folder,
        Fake<IRepositoryDirectory>(("SortDescription", ((short)0).SortDescription(SortPropertyType.ObjectSize, SortDirectionType.Ascending))));
      var module = new ModuleRepositoryViewModel(folder, Item<IRepositoryModule>("RepositoryModule", ("width", 40), ("visualRowHeight", 10)));
      var patternElement = new PatternElementRepositoryViewModel(null, Item<IRepositoryPatternElement>("RepositoryPatternElement", ("width", 30), ("height", 10))) { ParentFolder = folder };

      Assert.Equal(-1, RepositorySortHelper.Compare(module, patternElement));
      Assert.Equal(1, RepositorySortHelper.Compare(patternElement, module));
    }

    // A repository item whose metadata counts as loaded, with the sizes given.
    private static T Item<T>(string className, params (string Field, int Value)[] sizes)
    {
      var type = typeof(IRepositoryModule).Assembly.GetType("Phx.Components.Data." + className)!;
      var item = RuntimeHelpers.GetUninitializedObject(type);
      const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
      type.GetField("isInitializedMetaData", flags)!.SetValue(item, true);
      foreach (var (field, value) in sizes)
        type.GetField(field, flags)!.SetValue(item, (int?)value);
      return (T)item;
    }

    private static T Fake<T>(params (string Name, object Value)[] members)
    {
      object proxy = DispatchProxy.Create<T, FakeProxy>()!;
      ((FakeProxy)proxy).Members = members.ToDictionary(m => m.Name, m => m.Value);
      return (T)proxy;
    }

    public class FakeProxy : DispatchProxy
    {
      public Dictionary<string, object> Members = new();

      protected override object Invoke(MethodInfo targetMethod, object[] args)
      {
        var name = targetMethod.Name.StartsWith("get_") ? targetMethod.Name[4..] : targetMethod.Name;
        if (Members.TryGetValue(name, out var value))
          return value;
        var type = targetMethod.ReturnType;
        return type.IsValueType && type != typeof(void) && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
      }
    }
  }
}
