/*
 * Three manufacturer names held as string constants.
 */
namespace ValdeTra.Enums
{
    public class ManufacturerTypes
    {
        public const string Samsung = "Samsung";
        public const string Xiaomi = "Xiaomi";
        public const string Pixel = "Pixel";
    }
}
