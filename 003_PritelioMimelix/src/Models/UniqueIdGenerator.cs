/*
 * Hands out increasing long identifiers starting at 1, can be pushed past identifiers already in
 * use, and serializes its counter so that numbering continues after reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Models
{
    [Serializable]
    public class UniqueIdGenerator : ISerializable
    {

        private long next;

        public UniqueIdGenerator()
        {
            next = 1;
        }

        public UniqueIdGenerator(IEnumerable<IIdentifiable> current) : this()
        {
            Update(current);
        }

        protected UniqueIdGenerator(SerializationInfo info, StreamingContext context)
        {
            next = info.GetInt64("next");
        }

        /// <summary>
        /// Each read returns the current value and then advances it, so even reading Next in a
        /// debugger or log consumes an identifier.
        /// </summary>
        public long Next
        {
            get 
            {
                return next++;
            }
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("next",next);
        }

        /// <summary>
        /// Moves the counter to one past the largest IdentifierValue but never lowers it, and an
        /// empty sequence leaves it unchanged. Example: a counter at 1 with identifiers 3 and 7
        /// becomes 8.
        /// </summary>
        public void Update(IEnumerable<IIdentifiable> current)
        {
            next = Math.Max(next, 
                            current.Any()?
                            current.Max(f => f.IdentifierValue)+1 : next);
        }
    }
}
