/*
 * Two public fields: a DatabaseId string and an unsigned 64-bit ModifiedDateTime.
 */
using System;
using BrivaVan.Interfaces;

namespace BrivaVan.Models.WebService
{
    public class ConfigRequestData 
    {
        public string DatabaseId;
        public UInt64 ModifiedDateTime;
    }
}
