// Stand-in for the host application: the host's request channel; a request is a list of keyed
// values whose "action" key says what the host is asked to do.
using System.Collections;

namespace Portal.Infrastructure.Interface
{
    public interface IApiFacade
    {
        object RequestResponse(SortedList parameters);
    }
}
