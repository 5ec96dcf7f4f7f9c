/*
 * Name-keyed customer-field operations; only RemoveCustomerField returns a result, a bool.
 */
#nullable enable
namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection;

public interface ICustomerFieldService
{
	void RenameCustomerField(string oldName, string newName);

	void SetCustomerField(string fieldName, string value);

	bool RemoveCustomerField(string fieldName);
}
