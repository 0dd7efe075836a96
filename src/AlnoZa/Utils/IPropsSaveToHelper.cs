/*
 * Declares registration of named values with defaults, and a save step that writes to an
 * IPropsWriter.
 */
namespace AlnoZa.Utils
{
    public interface IPropsSaveToHelper
    {
        void                addStorableValue( string name, object defaultVal );
        void                saveTo          ( IPropsWriter storageWriter );
    }
}
