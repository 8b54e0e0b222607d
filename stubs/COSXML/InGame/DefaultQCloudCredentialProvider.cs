// Stand-in for the COS SDK's DefaultQCloudCredentialProvider (no registry serves the SDK); built into Game.csproj
// because it derives from src's QCloudCredentialProvider. It keeps the key pair and signs nothing.
namespace COSXML.Auth
{
    public class DefaultQCloudCredentialProvider : QCloudCredentialProvider
    {
        private readonly QCloudCredentials credentials = new QCloudCredentials();

        public DefaultQCloudCredentialProvider(string secretId, string secretKey, long durationSeconds)
        {
        }

        public override QCloudCredentials GetQCloudCredentials()
        {
            return credentials;
        }

        public override void Refresh()
        {
        }
    }
}
