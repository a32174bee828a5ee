/*
 * Declares a contract with a single parameterless, void Save operation.
 */
namespace GradFlash
{
    public interface ISerialization
    {
        void Save();
    }
}
