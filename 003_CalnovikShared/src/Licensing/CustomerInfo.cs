/*
 * Holds a customer's email, full name and company, set one by one after the empty constructor or
 * all together through the three-argument one.
 */
namespace Calnovik.Shared.Licensing
{
    public class CustomerInfo
    {
        public CustomerInfo(){}

        public CustomerInfo(string email, string fullName, string company)
        {
            this.Email = email;
            this.FullName = fullName;
            this.Company = company;
        }

        public string Email { get; set; }

        public string FullName { get; set; }

        public string Company { get; set; }
    }
}
