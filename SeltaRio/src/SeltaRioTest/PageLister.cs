/*
 * Test helper: the names under which a connection step's page is looked up (ViewModelLocator).
 */
namespace SeltaRioTest
{
    public class PageLister
    {
        public string NetworkerConnection => "NetworkerConnection";
    }
}
