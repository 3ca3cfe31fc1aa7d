/*
 * Virtual directory node of the add-in tree, exposing a Children collection and a full path
 * string.
 */
namespace Bravevia.Utility
{
    public interface IAddInVirtualDirectory
    {
        AddInVirtualDirectoryCollection Children { get; }
        string FullPath { get; }

    }
}
