/*
 * Holds one contact's name, area, phone numbers and email as public strings, copied unchanged by
 * the full constructor or left null by the empty one.
 */
namespace UnionMallSync._360BUY
{
    public class JDContact
    {
        public JDContact() { }
        public JDContact(string UserName, string Area, string Telephone, string Mobile, string Email)
        {
            this.username = UserName;
            this.area = Area;
            this.telephone = Telephone;
            this.mobile = Mobile;
            this.email = Email;
        }

        public string username;
        public string area;
        public string telephone;
        public string mobile;
        public string email;
    }
}
