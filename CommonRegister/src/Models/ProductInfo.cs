// Stand-in for the maker's register library (outside code): the product the register window names,
// read from register.json.
namespace CommonRegister.Models
{
    public class ProductInfo
    {
        public string ProductName { get; set; }
        public string Brand { get; set; }
        public string Product { get; set; }
    }
}
