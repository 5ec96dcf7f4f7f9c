// The data contracts name YElement and YDocument without a using line of their namespace; the
// core imports it for every file.
global using System.Xml.Linq;
