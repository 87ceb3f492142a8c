/*
 * Empty base type for request objects; it adds no members.
 */
namespace Solrelio.API.Common.DataObjects
{
	public class ApiRequest
	{
	}
}
