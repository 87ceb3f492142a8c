/*
 * Wraps Storyboard.Begin in an awaitable task that finishes when the storyboard raises Completed,
 * letting the carousel wait for each animation before its next step.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Media.Animation;


namespace Solrelio.UI.Components.Controls.Panels
{
    internal static class StoryboardExtensions
    {
        public static async Task BeginAsync(this Storyboard storyboard)
        {
            var tcs = new TaskCompletionSource<object>();

            storyboard.Completed += (sender, args) =>
            {
                tcs.SetResult(null);
            };

            storyboard.Begin();
            await tcs.Task;
        }

    }
}
