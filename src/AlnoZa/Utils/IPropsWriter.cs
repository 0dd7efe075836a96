/*
 * Declares key-value writing, with overloads for object, string, int and bool data.
 */
namespace AlnoZa.Utils
{
    public interface IPropsWriter
    {
        void write(string key, object data);
        void write(string key, string data);
        void write(string key, int data);
        void write(string key, bool data);
    }
}
