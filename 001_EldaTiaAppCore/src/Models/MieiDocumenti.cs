/*
 * Models entries of a document tree. MieiDocumenti is a file or folder node that links to its
 * parent. MieiDocumentiResponseModel carries similar data in its own shape, with isCartella,
 * ParentID and NumElementi. On a node, the detail cover image and URL fall back to the list cover
 * values while they are unset.
 */
using System;
using EldaTia.App.Core.DataModels;
using SQLite;
namespace EldaTia.App.Core.Models
{
    public class MieiDocumenti : BaseModel
    {
        public string Titolo { get; set; }
        public string SottoTitolo { get; set; }
        public string Path { get; set; }
        public bool Directory { get; set; }
        public byte[] ImgCopertina { get; set; }
        public string UrlCopertina { get; set; }
        private byte[] _imgCopertinaDettaglio;
        /// <summary>
        /// While the backing field is null, each read copies ImgCopertina into it. Once the field
        /// is non-null it is kept, so later changes to ImgCopertina no longer show here. Assigning
        /// null restores the fallback.
        /// </summary>
        public byte[] ImgCopertinaDettaglio
        {
            get
            {
                if (_imgCopertinaDettaglio == null)
                    _imgCopertinaDettaglio = ImgCopertina;
                return _imgCopertinaDettaglio;
            }
            set
            {
                _imgCopertinaDettaglio = value;
            }
        }
        private string _urlCopertinaDettaglio;
        /// <summary>
        /// Uses the same fallback as ImgCopertinaDettaglio, but from UrlCopertina.
        /// </summary>
        public string UrlCopertinaDettaglio
        {
            get
            {
                if (_urlCopertinaDettaglio == null)
                    _urlCopertinaDettaglio = UrlCopertina;
                return _urlCopertinaDettaglio;
            }
            set
            {
                _urlCopertinaDettaglio = value;
            }
        }
        public MieiDocumenti Parent { get; set; }
        public DateTime? DataCreazione { get; set; }
        public DateTime? UltimaModifica { get; set; }
        public double? Dimensione { get; set; }
        public int? NumeroFiles { get; set; }
        /// <summary>
        /// Depth counted through Parent: a root is 1, its child 2 and a grandchild 3. It is
        /// computed recursively on every read, so the Parent chain must end in null.
        /// </summary>
        public int Livello { get { return 1 + (Parent != null ? Parent.Livello : 0); } }

    }

    /// <summary>
    /// Unlike MieiDocumenti, this type holds the parent both as an object and as ParentID, and its
    /// detail covers are plain properties with no fallback.
    /// </summary>
    public class MieiDocumentiResponseModel : BaseModel
    {
        public string Titolo { get; set; }
        public string Descrizione { get; set; }
        public string Path { get; set; }
        public byte[] ImgCopertina { get; set; }
        public string UrlCopertina { get; set; }
        public double? Dimensione { get; set; }
        public DateTime? UltimaModifica { get; set; }
        public bool isCartella { get; set; }
        public MieiDocumenti Parent { get; set; }
        public Guid? ParentID { get; set; }
        public int? NumElementi { get; set; }
        public byte[] ImgCopertinaDettaglio { get; set; }
        public string UrlCopertinaDettaglio { get; set; }
    }
}
