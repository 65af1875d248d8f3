/*
 * Linked list of descriptors that can grow at either end; ToPath copies it into an immutable
 * PropertyPath.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace C1.LiveLinq
{
    internal class PropertyPathBuilder : LinkedList<PropertyDescriptor>
    {
        public PropertyPath ToPath()
        {
            return new PropertyPath(this);
        }
    }
}
