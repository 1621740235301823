// Stand-in for the fiscal receipt service's client (Clients.AtolConnector): POSTs the receipt as
// JSON to {baseUrl}fiscalization with RestSharp.
using System;
using System.Collections.Generic;
using Clients.AtolConnector.Models;
using RestSharp;

namespace Clients.AtolConnector.Clients
{
    public interface IAtolConnectorClient
    {
        RestResponse PostFiscalization(FiscaliztionAdvance body);
    }

    public class AtolConnectorClient : IAtolConnectorClient
    {
        private readonly RestClient _client;

        public AtolConnectorClient(string baseUrl) => _client = new RestClient(baseUrl);

        public RestResponse PostFiscalization(FiscaliztionAdvance body) =>
            _client.Execute(new RestRequest("fiscalization", Method.Post).AddJsonBody(body));
    }
}

namespace Clients.AtolConnector.Models
{
    public class FiscaliztionAdvance
    {
        public string Source { get; set; }
        public string ExternalId { get; set; }
        public FiscalizationOrder Order { get; set; }
        public decimal Amount { get; set; }
        public FiscalizationCustomer Customer { get; set; }
        public string StoreDepartmentId { get; set; }
        public List<VatGroup> VatGroups { get; set; }
    }

    public class FiscalizationOrder
    {
        public string Number { get; set; }
        public DateTime Date { get; set; }
    }

    public class FiscalizationCustomer
    {
        public string Email { get; set; }
    }

    public class VatGroup
    {
        public int? VatPercent { get; set; }
        public decimal Amount { get; set; }
        public decimal? VatSum { get; set; }
    }
}
