/*
 * Plain holder for an account's email address and user name.
 */
namespace RawBaker
{
    public class Account
    {
        public string Email { get; set; }
        public string Username { get; set; }
    }
}
