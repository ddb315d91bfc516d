/*
 * Describes one saved site, and FileHelper writes and reads lists of it as XML. Favico is passed
 * to the adapter as a local icon file name and FavIcoUrl as its remote address, while IsLastVisit
 * marks the entry to highlight.
 */
using System;

namespace TelbeLia
{
    [Serializable]
    public class DomainListModel
    {
        public string Url
        {
            get;
            set;
        }

        public string Favico
        {
            get;
            set;
        }

        public string FavIcoUrl
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public bool IsLastVisit
        {
            get;
            set;
        }
    }
   
}
