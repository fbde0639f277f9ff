-- Stands in for the back office's procedures: each returns one row, one column: its own name around the XML it was given.
create procedure USP_WS_SUPPORT(sXml longtext) select concat('<USP_WS_SUPPORT>', sXml, '</USP_WS_SUPPORT>') as sRetorno;
create procedure USP_WS_CUSTOMER(sXml longtext) select concat('<USP_WS_CUSTOMER>', sXml, '</USP_WS_CUSTOMER>') as sRetorno;
create procedure USP_WS_QUERYCREDITS(sXml longtext) select concat('<USP_WS_QUERYCREDITS>', sXml, '</USP_WS_QUERYCREDITS>') as sRetorno;
create procedure USP_WS_QUERYPLANS(sXml longtext) select concat('<USP_WS_QUERYPLANS>', sXml, '</USP_WS_QUERYPLANS>') as sRetorno;
create procedure USP_WS_REQUESTCONTRACT(sXml longtext) select concat('<USP_WS_REQUESTCONTRACT>', sXml, '</USP_WS_REQUESTCONTRACT>') as sRetorno;
create procedure USP_WS_ConfirmContract(sXml longtext) select concat('<USP_WS_ConfirmContract>', sXml, '</USP_WS_ConfirmContract>') as sRetorno;
create procedure USP_WS_QueryContracts(sXml longtext) select concat('<USP_WS_QueryContracts>', sXml, '</USP_WS_QueryContracts>') as sRetorno;
create procedure USP_WS_CancelContract(sXml longtext) select concat('<USP_WS_CancelContract>', sXml, '</USP_WS_CancelContract>') as sRetorno;
create procedure USP_WS_RequestPayments(sXml longtext) select concat('<USP_WS_RequestPayments>', sXml, '</USP_WS_RequestPayments>') as sRetorno;
create procedure USP_WS_ConfirmPayments(sXml longtext) select concat('<USP_WS_ConfirmPayments>', sXml, '</USP_WS_ConfirmPayments>') as sRetorno;
create procedure USP_WS_CancelPayments(sXml longtext) select concat('<USP_WS_CancelPayments>', sXml, '</USP_WS_CancelPayments>') as sRetorno;
create procedure USP_WS_QueryReceipts(sXml longtext) select concat('<USP_WS_QueryReceipts>', sXml, '</USP_WS_QueryReceipts>') as sRetorno;
