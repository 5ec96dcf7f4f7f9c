/*
 * Carriage travel direction for a jacquard row; ToLeft is 0, the default.
 */
namespace Phx.Components.Data;

public enum CarriageDirectionForJacquardRow
{
	ToLeft,
	ToRight
}
