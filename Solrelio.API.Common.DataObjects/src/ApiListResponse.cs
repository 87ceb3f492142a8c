/*
 * List responses add a total count read from the X-Total-Count header, while subclasses expose the
 * deserialised page as Items.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Refit;

namespace Solrelio.API.Common.DataObjects
{
	public abstract class ApiListResponse<TDataObject> : ApiResponse, IListResponse<TDataObject>
	{
		private const string X_TOTAL_COUNT_HEADER = "X-Total-Count";

		public abstract IList<TDataObject> Items { get; }

		public int TotalCount { get; set; }

		public override void PostProcessHttpResponseMessage(HttpResponseMessage message)
		{
			// Runs the base step first so ServerTimestamp is still set.
			base.PostProcessHttpResponseMessage(message);

			if (message.Headers.Contains(X_TOTAL_COUNT_HEADER))
			{
				TotalCount = int.Parse(message.Headers.GetValues(X_TOTAL_COUNT_HEADER).First());
			}
		}
	}
}
