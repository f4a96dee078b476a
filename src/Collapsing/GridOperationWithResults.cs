namespace Collapsing
{
	public class GridOperationWithResults
	{
	}
}
