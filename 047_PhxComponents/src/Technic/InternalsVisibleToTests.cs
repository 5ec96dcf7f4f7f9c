// The tests reach the knitting technique's internal rules (yarn area restrictions, carrier
// combinations) through this.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Phx.Tests")]
