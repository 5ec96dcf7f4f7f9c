/*
 * Identifies the sequence grid's columns; dropping is accepted only over Name.
 */
namespace Phx.ViewModel
{
 internal enum Columns
 {
  Number,
  Name,
  UseSin,
  UseJac,
  UseSet,
  Method,
  Factor,
  Mark,
  CommandOrder,
  Comment
 }
}
