/*
 * Holds a user's first name, last name and email, and builds a full name from the two names.
 * Reading or writing Guid throws.
 */
using System;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    public class UserCoreModel : BaseCoreModel
    {
        #region Methods

        public override string Guid
        {
            get
            {
                throw new NotImplementedException("Guid property does not appliable for this model");
            }
            set
            {
                throw new NotImplementedException("Guid property does not appliable for this model");
            }
        }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string FullName
        {
            get
            {
                // Joins the names with one space and trims the ends, so a missing part leaves no
                // stray space. For example, FirstName "A" with LastName null gives "A".
                return (this.FirstName + " " + this.LastName).Trim();
            }
        }

        public string Email { get; set; }

        #endregion
    }
}
