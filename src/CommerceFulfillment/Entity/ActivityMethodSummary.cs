/*
 * Pairs an activity identifier with its method summaries; the collection is created on first read
 * and, lacking a setter, is filled in place.
 */
using System;
using System.Collections.ObjectModel;

namespace CommerceFulfillment.Entity
{
    public class ActivityMethodSummary
    {
        Guid id;
        public Guid ActivityId
        {
            get { return id; }
            set { id = value; }
        }
        Collection<MethodSummary> methodCalls = null;
        public Collection<MethodSummary> MethodCalls
        {
            get { if (methodCalls == null) methodCalls = new Collection<MethodSummary>(); return methodCalls; }
        }
    }
}
