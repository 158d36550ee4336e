// Stands in for Unibill's Unibill.ProductDefinition (a product declared at run time); the code passes none.
namespace Unibill
{
	/// <summary>
	/// A product added to the catalogue at run time.
	/// </summary>
	public class ProductDefinition
	{
	}
}
