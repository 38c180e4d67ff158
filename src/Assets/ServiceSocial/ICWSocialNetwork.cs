/*
 * Contract for a social-network service whose four actions take no arguments and return nothing.
 */
namespace Assets.ServiceSocial
{
    public interface ICWSocialNetwork
    {
        void Login();
        void Logout();
        void Screenshot();
        void Share();
    }
}
