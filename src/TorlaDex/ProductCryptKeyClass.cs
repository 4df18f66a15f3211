/*
 * Exposes ProductCryptKey, a public static array of eight unsigned 16-bit values.
 */
namespace TorlaDex {
    public static class ProductCryptKeyClass {
        public static ushort[] ProductCryptKey = new ushort[] {
            0x0000, 0x0000, 0x0000, 0x0000, 0x0000, 0x0000, 0x0000, 0x0000
        };
    }
}
