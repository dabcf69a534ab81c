using System.Reflection;

namespace ZENSAVIK.UI
{
    /// <summary>
    /// What the UI assembly says of the product.
    /// </summary>
    public static class ProductInfo
    {
        public static string ProductName
        {
            get
            {
                var product = typeof(ProductInfo).Assembly.GetCustomAttribute<AssemblyProductAttribute>();
                return product != null ? product.Product : null;
            }
        }
    }
}
