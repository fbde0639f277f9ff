/*
 * A WCF service contract with twelve operations, each taking one XML string and returning one
 * string.
 */
using System.ServiceModel;

namespace wcfcrediario
{
    /// <summary>
    /// Each operation receives its request as one XML string and returns a string; the contract
    /// sets no other data shapes.
    /// </summary>
    [ServiceContract]
    public interface IService1
    {

        [OperationContract]
        string Support(string sXmlSupport);

        [OperationContract]
        string QueryCustomer(string sXmlQueryCustomer);

        [OperationContract]
        string QueryCredits(string sXmlQueryCredits);

        [OperationContract]
        string QueryPlans(string sXmlQueryPlans);

        [OperationContract]
        string RequestContract(string sXmlRequestContract);

        [OperationContract]
        string ConfirmContract(string sXmlConfirmContract);

        [OperationContract]
        string QueryContracts(string sXmlQueryContract);

        [OperationContract]
        string CancelPayments(string sXmlCancelPayments);

        [OperationContract]
        string QueryReceipts(string sXmlQueryReceipts);

        [OperationContract]
        string RequestPayments(string sXmlRequestPayments);

        [OperationContract]
        string ConfirmPayments(string sXmlConfirmPayments);

        [OperationContract]
        string CancelContract(string sXmlCancelContract);
    }
}
