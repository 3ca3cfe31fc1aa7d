/*
 * Add-in contract: Build takes an add-in type description and returns success, passing error text
 * back through buildError.
 */
namespace Bravevia.Utility
{
    public interface IAddIn
    {
        bool Build(IAddInType addInType,ref string buildError);
    }
}
