/*
 * Settings for one soft-count run held as public fields: collection mode, XML, session day, cage
 * session, soft count, two file ids and vault name. Strings start null and numbers start at zero.
 */
using Bralavia.Constants.Legacy;
using System;


namespace Bralavia.Business.Cage.Domain.Entities
{   
    public class SOFT_COUNT_PARAMETERS
    {
        public SoftCountDefinitions.COLLECTION_MODE CollectionMode;
        public string Xml;
        public DateTime SessionDay;
        public long CageSessionId;
        public string CageSessionName;
        public long SoftCountId;
        public string SoftCountName;
        public long File1;
        public long File2;
        public string VaultName;
    }
}
