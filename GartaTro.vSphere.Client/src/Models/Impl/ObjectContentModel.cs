/*
 * Runs a property filter spec against the server's property collector and gathers every page of
 * results into one array. The first page comes from RetrievePropertiesEx. While the server returns
 * a continuation token, ContinueRetrievePropertiesEx fetches the next page with that token. The
 * pages are appended in the order received.
 */
namespace GartaTro.vSphere.Client.Models.Impl;

using System.Collections.Generic;
using System.Threading.Tasks;
using DomainObjects;
using Proxy;

 /// <summary>
 /// Implementation of the object content model.
 /// </summary>
public class ObjectContentModel : IObjectContentModel
{
    private readonly IClientSessionModel _clientSessionModel;

    public ObjectContentModel(IClientSessionModel clientSessionModel)
    {
        _clientSessionModel = clientSessionModel;
    }

    /// <inheritdoc />
    public async Task<ObjectContent[]> Get(IClientSession userSession, PropertyFilterSpec propertyFilterSpec)
    {
        var results = new List<ObjectContent>();
        
        var serviceContent = _clientSessionModel.GetServiceContent(userSession);
        var vimPort = _clientSessionModel.GetVimPort(userSession);
        
        // Leaving maxObjects unspecified lets the server choose the page size, so the results may
        // arrive in several pages.
        var retrievePropertiesExRequest = new RetrievePropertiesExRequest
        {
            _this = serviceContent.propertyCollector,
            specSet = [propertyFilterSpec],
            options =  new RetrieveOptions
            {
                maxObjectsSpecified = false
            },
        };
        
        var retrievePropertiesExResponse = await vimPort.RetrievePropertiesExAsync(retrievePropertiesExRequest);

        // A null return value is treated as no results, and an empty array is returned without any
        // continuation calls.
        if (retrievePropertiesExResponse.returnval == null) return new List<ObjectContent>().ToArray();
        
        var retrievalToken = retrievePropertiesExResponse.returnval.token;
        results.AddRange(retrievePropertiesExResponse.returnval.objects);

        // The loop runs until the token is null, empty or whitespace. A first page followed by two
        // continuations appends three sets of objects.
        while (!string.IsNullOrWhiteSpace(retrievalToken))
        {
            var continueRetrievePropertiesExResponse = await vimPort.ContinueRetrievePropertiesExAsync(serviceContent.propertyCollector, retrievalToken);
            results.AddRange(continueRetrievePropertiesExResponse.objects);

            retrievalToken = continueRetrievePropertiesExResponse.token;
        }

        return results.ToArray();
    }
}
