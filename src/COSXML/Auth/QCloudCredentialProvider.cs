/*
 * Abstract source of credentials: subclasses supply current credentials and refresh them.
 */
namespace COSXML.Auth
{
    public abstract class QCloudCredentialProvider
    {
        public abstract QCloudCredentials GetQCloudCredentials();

        public abstract void Refresh();
        
    }
}
