/*
 * Base model carrying a virtual integer Id and string Guid that subclasses may override.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using System;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    public class BaseCoreModel
    {
        public virtual int Id
        {
            get;
            set;
        }

        public virtual string Guid { get; set; }

        public BaseCoreModel() { }
    }
}
