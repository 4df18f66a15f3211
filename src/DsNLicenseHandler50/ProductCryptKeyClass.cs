namespace DsNLicenseHandler50
{
    /// <summary>
    /// Class to store the Product Crypt Key in binary format. 
    /// </summary>
    public static class ProductCryptKeyClass
    {
        /// <summary>
        /// Eight 16-bit words, 128 bits; readonly fixes the reference, not the elements.
        /// </summary>
        public static readonly ushort[] ProductCryptKey = new ushort[] 
            { 0x0000, 0x0000, 0x0000,0x0000, 0x0000, 0x0000, 0x0000, 0x0000 }; 
    }
}
