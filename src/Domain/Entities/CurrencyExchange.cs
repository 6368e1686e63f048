using System;
using System.Xml;
using WELVOLIA.Common;

namespace Bralavia.Business.Cage.Domain.Entities
{
    /// <summary>
    /// The exchange settings for one currency: the rate in Change, the nullable decimal counts and
    /// commissions, and the XML resources and configuration.
    /// </summary>
    public class CurrencyExchange
    {
        /// <summary>
        /// Type
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// CurrencyIsoCode
        /// </summary>
        public string CurrencyIsoCode { get; set; }

        /// <summary>
        /// Description
        /// </summary>
        public String Description { get; set; }

        /// <summary>
        /// Change
        /// </summary>
        public decimal Change { get; set; }

        /// <summary>
        /// NumDecimals
        /// </summary>
        public Int32? NumDecimals { get; set; }

        /// <summary>
        /// VariableCommission
        /// </summary>
        public Currency? VariableCommission { get; set; }

        /// <summary>
        /// FixedCommission
        /// </summary>
        public Currency? FixedCommission { get; set; }

        /// <summary>
        /// VariableNr2
        /// </summary>
        public Currency? VariableNr2 { get; set; }

        /// <summary>
        /// FixedNr2
        /// </summary>
        public Currency? FixedNr2 { get; set; }

        /// <summary>
        /// Status
        /// </summary>
        public Boolean Status { get; set; }

        /// <summary>
        /// FormattedDecimals
        /// </summary>
        public Int32 FormattedDecimals { get; set; }

        /// <summary>
        /// LanguageResources
        /// </summary>
        public XmlDocument LanguageResources { get; set; }
        
        /// <summary>
        /// CurrencyOrder
        /// </summary>
        public long? CurrencyOrder { get; set; }

        /// <summary>
        /// Configuration
        /// </summary>
        public XmlDocument Configuration { get; set; }

    }
}
