/*
 * Menu entry model with an id, title, icon and target page type; only the title raises change
 * notifications, and TargetType starts as Login.
 */
using PriroRel.Models;
using System;

namespace PriroRel.Views
{
    public class RootPageMenuItem : BaseModel
    {
        String _Titolo = "";

        public RootPageMenuItem()
        {
            TargetType = typeof(Login);

        }
        public int Id { get; set; }

        public string Titolo
        {
            get { return _Titolo; }
            set { _Titolo = value; OnPropertyChanged("Titolo"); }
        }
        public string Icona { get; set; }

        public Type TargetType { get; set; }
    }
}
