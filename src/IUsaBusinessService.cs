/*
 * Service contract through which clients save text under a name and load it back.
 */
using System.ServiceModel;

namespace Telbeno.Lmo.UsaService
{
    [ServiceContract]
    public interface IUsaBusinessService
    {
        [OperationContract]
        void Save(string name, string content);

        [OperationContract]
        string Load(string name);
    }
}
