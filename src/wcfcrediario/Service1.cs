/*
 * Implements the service contract by passing each operation's XML to one fixed stored procedure
 * through cSqlExecute.SqlExec and returning that procedure's text unchanged. All operations share
 * one connection string, read from the "Retaguarda" configuration entry when the type is first
 * used. The methods share no other state and can be called in any order.
 */
using ExecuteSql;
using System;
using System.Configuration;

namespace wcfcrediario
{    
    public class Service1 : IService1
    {
        /// <summary>
        /// Read once for the type in a static initializer; if the "Retaguarda" entry is missing,
        /// the lookup returns null and the type fails to initialize.
        /// </summary>
        public static string sCon = ConfigurationManager.ConnectionStrings["Retaguarda"].ConnectionString;

        public string Support(string sXmlSupport)
        {
            try
            {
                string sRetorno;

                // SqlExec already turns database errors into message text, so this catch only
                // returns the message of an exception raised outside it.
                sRetorno = cSqlExecute.SqlExec("USP_WS_SUPPORT", sXmlSupport, sCon);

                return sRetorno;

            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public string QueryCustomer(string sXmlQueryCustomer)
        {
            try
            {
                string sRetorno;

                // QueryCustomer is served by USP_WS_CUSTOMER, not a procedure named after the
                // operation.
                sRetorno = cSqlExecute.SqlExec("USP_WS_CUSTOMER", sXmlQueryCustomer, sCon);

                return sRetorno;
            }

            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public string QueryCredits(string sXmlQueryCredits)
        {
            try
            {
                string sRetorno;

                // Whatever USP_WS_QUERYCREDITS returns in its first column of its first row is the
                // whole reply.
                sRetorno = cSqlExecute.SqlExec("USP_WS_QUERYCREDITS", sXmlQueryCredits, sCon);

                return sRetorno;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public string RequestPayments(string sXmlRequestPayments)
        {
            try
            {
                string sRetorno;

                // The request XML is passed unchanged; checking it is left to the procedure.
                sRetorno = cSqlExecute.SqlExec("USP_WS_RequestPayments", sXmlRequestPayments, sCon);

                return sRetorno;
            }

            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public string ConfirmPayments(string sXmlConfirmPayments)
        {
            try
            {
                string sRetorno;

                // On failure the caller gets exception text in place of the procedure's result, as
                // in every operation here.
                sRetorno = cSqlExecute.SqlExec("USP_WS_ConfirmPayments", sXmlConfirmPayments, sCon);

                return sRetorno;
            }

            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public string QueryPlans(string sXmlQueryPlans)
        {
            try
            {
                string sRetorno;

                // Maps QueryPlans to USP_WS_QUERYPLANS with the same single-parameter call.
                sRetorno = cSqlExecute.SqlExec("USP_WS_QUERYPLANS", sXmlQueryPlans, sCon);

                return sRetorno;
            }

            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public string RequestContract(string sXmlRequestContract)
        {
            try
            {
                string sRetorno;

                // The reply is the scalar from USP_WS_REQUESTCONTRACT, or an error message.
                sRetorno = cSqlExecute.SqlExec("USP_WS_REQUESTCONTRACT", sXmlRequestContract, sCon);

                return sRetorno;

            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public string ConfirmContract(string sXmlConfirmContract)
        {
            try
            {
                string sRetorno;

                // Maps ConfirmContract to USP_WS_ConfirmContract.
                sRetorno = cSqlExecute.SqlExec("USP_WS_ConfirmContract", sXmlConfirmContract, sCon);

                return sRetorno;

            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public string QueryContracts(string sXmlQueryContracts)
        {
            try
            {
                string sRetorno;
                // Maps QueryContracts to USP_WS_QueryContracts.
                sRetorno = cSqlExecute.SqlExec("USP_WS_QueryContracts", sXmlQueryContracts, sCon);
                return sRetorno;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public string CancelPayments(string sXmlCancelPayments)
        {
            try
            {
                string sRetorno;
                // Maps CancelPayments to USP_WS_CancelPayments.
                sRetorno = cSqlExecute.SqlExec("USP_WS_CancelPayments", sXmlCancelPayments, sCon);
                return sRetorno;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public string QueryReceipts(string sXmlQueryReceipts)
        {
            try
            {
                string sRetorno;
                // Maps QueryReceipts to USP_WS_QueryReceipts.
                sRetorno = cSqlExecute.SqlExec("USP_WS_QueryReceipts", sXmlQueryReceipts, sCon);
                return sRetorno;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        public string CancelContract(string sXmlCancelContract)
        {
            try
            {
                string sRetorno;
                // Maps CancelContract to USP_WS_CancelContract, the last of the twelve contract
                // operations.
                sRetorno = cSqlExecute.SqlExec("USP_WS_CancelContract", sXmlCancelContract, sCon);
                return sRetorno;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

       
    }
}
