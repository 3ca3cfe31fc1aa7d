using System.Collections.ObjectModel;

namespace Bravevia.Utility
{
    /// <summary>
    /// IAddInVirtualDirectory Collection
    /// </summary>
    public class AddInVirtualDirectoryCollection : Collection<IAddInVirtualDirectory>
    {
    }
}
