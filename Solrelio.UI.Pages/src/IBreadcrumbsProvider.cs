/*
 * Exposes breadcrumb entries as pairs of command and caption text.
 */
using System;
using System.Windows.Input;

namespace Solrelio.UI.Pages
{
	public interface IBreadcrumbsProvider
	{
		Tuple<ICommand, string>[] Breadcrumbs { get; }
	}
}
