/*
 * Contract for any object that holds a list of child FilterNode objects.
 */
using System.Collections.Generic;
using Solrelio.Data.Common.Models.Common;

namespace Solrelio.Data.Common.Collections
{
    public interface IFilterNodeTreeBranch
    {
        List<FilterNode> ChildNodes { get; }
    }
}
