/*
 * Response with only the inherited error and timestamp; ToString shows the error.
 */
namespace Solrelio.API.Common.DataObjects
{
	public class ErrorResponse : ApiResponse
	{
		public override string ToString()
		{
			return string.Format("{0}: {1}", 
				nameof(Error), Error);
		}
	}
}
