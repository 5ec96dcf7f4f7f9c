// Namespaces of other versions of the program that files of 019 still import (using lines).
// No file declares a type in them: the types those files use stand in namespaces that exist. They
// are declared here empty, so the using lines name namespaces that exist and import nothing.

namespace Phx.Components.Data.PatternData.Overlay { }
