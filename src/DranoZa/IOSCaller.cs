/*
 * Declares a class with a public parameterless constructor and no fields.
 */
namespace DranoZa
{
    public class IOSCaller
    {
        public IOSCaller()
        {
        }
    }
}
