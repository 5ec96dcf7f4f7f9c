using System.Windows;
using System.Windows.Media;
