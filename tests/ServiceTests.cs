/*
 * Hosts Service1 in-process with ServiceHost, so endpoints come from configuration, and opens a
 * channel to the first endpoint. It calls each of the twelve operations with its own XML request.
 * Each reply is expected to be that request wrapped in an element named after the stored procedure
 * the operation should reach, so a call sent to the wrong procedure fails the test.
 */
using System;
using System.ServiceModel;
using wcfcrediario;
using Xunit;

namespace Tests
{
    public class ServiceTests
    {
        [Fact]
        public void EachOperationCallsItsOwnProcedure()
        {
            var operations = new (string sProc, Func<IService1, string, string> call)[]
            {
                ("USP_WS_SUPPORT", (s, x) => s.Support(x)),
                ("USP_WS_CUSTOMER", (s, x) => s.QueryCustomer(x)),
                ("USP_WS_QUERYCREDITS", (s, x) => s.QueryCredits(x)),
                ("USP_WS_QUERYPLANS", (s, x) => s.QueryPlans(x)),
                ("USP_WS_REQUESTCONTRACT", (s, x) => s.RequestContract(x)),
                ("USP_WS_ConfirmContract", (s, x) => s.ConfirmContract(x)),
                ("USP_WS_QueryContracts", (s, x) => s.QueryContracts(x)),
                ("USP_WS_CancelContract", (s, x) => s.CancelContract(x)),
                ("USP_WS_RequestPayments", (s, x) => s.RequestPayments(x)),
                ("USP_WS_ConfirmPayments", (s, x) => s.ConfirmPayments(x)),
                ("USP_WS_CancelPayments", (s, x) => s.CancelPayments(x)),
                ("USP_WS_QueryReceipts", (s, x) => s.QueryReceipts(x)),
            };
            using (ServiceHost host = new ServiceHost(typeof(Service1)))
            {
                host.Open();
                var factory = new ChannelFactory<IService1>(new BasicHttpBinding(), host.Description.Endpoints[0].Address);
                IService1 client = factory.CreateChannel();
                foreach (var operation in operations)
                {
                    // The length and lowercase name make every request distinct: for
                    // USP_WS_SUPPORT, which has 14 characters, the request is <pedido
                    // id="14">usp_ws_support</pedido>.
                    string sXml = "<pedido id=\"" + operation.sProc.Length + "\">" + operation.sProc.ToLower() + "</pedido>";
                    Assert.Equal("<" + operation.sProc + ">" + sXml + "</" + operation.sProc + ">", operation.call(client, sXml));
                }
                factory.Close();
            }
        }
    }
}
