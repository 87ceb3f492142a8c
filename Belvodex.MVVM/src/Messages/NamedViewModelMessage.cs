/*
 * A message identified only by a name string fixed at construction.
 */
namespace Belvodex.MVVM.Messages
{
    public class NamedViewModelMessage : IViewModelMessage
    {
        public string Name { get; }

        public NamedViewModelMessage(string name)
        {
            Name = name;
        }
    }
}
