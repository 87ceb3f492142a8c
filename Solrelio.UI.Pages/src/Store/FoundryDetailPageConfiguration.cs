/*
 * Carries the id of the foundry that the foundry detail page shows.
 */
namespace Solrelio.UI.Pages.Store
{
	public class FoundryDetailPageConfiguration
	{
		public string FoundryId { get; }

		public FoundryDetailPageConfiguration(string foundryId)
		{
			FoundryId = foundryId;
		}

		public override string ToString() => $"FoundryId: {FoundryId}";
	}
}
