/*
 * Holds one shared instance of each of ten repositories in static fields. Each instance is created
 * the first time its property is read, and the same object is returned afterwards. Every member is
 * static, so all callers share these repository objects. Whatever a repository's constructor needs
 * must be available before its property is first read.
 */
namespace EldaTia.App.Core.Repositories
{
    /// <summary>
    /// Every field and property is static, so callers use the properties through the type, and an
    /// instance carries no state of its own.
    /// </summary>
    public class DBRepository
    {
        /// <summary>
        /// Stays null until DBEventoPartecipantiRepo is first read; it is assigned only by that
        /// getter.
        /// </summary>
        private static DB_E_Evento_Partecipanti_Repository _dbEventoPartecipantiRepo;
        public static DB_E_Evento_Partecipanti_Repository DBEventoPartecipantiRepo
        {
            get
            {
                // The first read constructs the repository; later reads skip this branch and
                // return the stored object.
                if (_dbEventoPartecipantiRepo == null)
                {
                    _dbEventoPartecipantiRepo = new DB_E_Evento_Partecipanti_Repository();
                }

                return _dbEventoPartecipantiRepo;
            }
        }

        /// <summary>
        /// Backing field for DBEventoRepo, following the same pattern: null until the first read,
        /// then reused.
        /// </summary>
        private static DB_E_Evento_Repository _dbEventoRepo;
        public static DB_E_Evento_Repository DBEventoRepo
        {
            get
            {
                if (_dbEventoRepo == null)
                {
                    _dbEventoRepo = new DB_E_Evento_Repository();
                }

                return _dbEventoRepo;
            }
        }

        /// <summary>
        /// Backing field for DBHotelsRepo; it is created on the first read of the property and
        /// never replaced.
        /// </summary>
        private static DB_E_Hotels_Repository _dbHotelsRepo;
        public static DB_E_Hotels_Repository DBHotelsRepo
        {
            get
            {
                if (_dbHotelsRepo == null)
                {
                    _dbHotelsRepo = new DB_E_Hotels_Repository();
                }

                return _dbHotelsRepo;
            }
        }

        /// <summary>
        /// Backing field for DBHotelsAttivazioniRepo, set on the first read and reused after that.
        /// </summary>
        private static DB_E_HotelsAttivazioni_Repository _dbHotelsAttivazioniRepo;
        public static DB_E_HotelsAttivazioni_Repository DBHotelsAttivazioniRepo
        {
            get
            {
                if (_dbHotelsAttivazioniRepo == null)
                {
                    _dbHotelsAttivazioniRepo = new DB_E_HotelsAttivazioni_Repository();
                }

                return _dbHotelsAttivazioniRepo;
            }
        }

        /// <summary>
        /// Backing field for DBTipoEventoRepo, created lazily like the fields above.
        /// </summary>
        private static DB_E_Tipo_Evento_Repository _dbTipoEventoRepo;
        public static DB_E_Tipo_Evento_Repository DBTipoEventoRepo
        {
            get
            {
                if (_dbTipoEventoRepo == null)
                {
                    _dbTipoEventoRepo = new DB_E_Tipo_Evento_Repository();
                }

                return _dbTipoEventoRepo;
            }
        }

        /// <summary>
        /// Backing field for DBEventoConvocazioniRepo, filled on the first read.
        /// </summary>
        private static DB_E_Evento_Convocazioni_Repository _dbEventoConvocazioniRepo;
        public static DB_E_Evento_Convocazioni_Repository DBEventoConvocazioniRepo
        {
            get
            {
                if (_dbEventoConvocazioniRepo == null)
                {
                    // This constructor fetches its connection from
                    // ApplicationDataContext.Instance.GetDB() under that repository's lock, so the
                    // context must be able to return a connection by the first read.
                    _dbEventoConvocazioniRepo = new DB_E_Evento_Convocazioni_Repository();
                }

                return _dbEventoConvocazioniRepo;
            }
        }

        /// <summary>
        /// Backing field for DBReclutamentoRepo; the field's spelling differs from the property's,
        /// but they form one pair.
        /// </summary>
        private static DB_E_Reclutamento_Repository _dbReclutementoRepo;
        public static DB_E_Reclutamento_Repository DBReclutamentoRepo
        {
            get
            {
                if (_dbReclutementoRepo == null)
                {
                    _dbReclutementoRepo = new DB_E_Reclutamento_Repository();
                }

                return _dbReclutementoRepo;
            }
        }

        /// <summary>
        /// Backing field for DBReclutamentiTipoDocumentoRepo, paired with its property despite the
        /// different spelling.
        /// </summary>
        private static DB_E_Reclutamenti_Tipo_Documento_Repository _dbReclutementiTipoDocumentoRepo;
        public static DB_E_Reclutamenti_Tipo_Documento_Repository DBReclutamentiTipoDocumentoRepo
        {
            get
            {
                if (_dbReclutementiTipoDocumentoRepo == null)
                {
                    _dbReclutementiTipoDocumentoRepo = new DB_E_Reclutamenti_Tipo_Documento_Repository();
                }

                return _dbReclutementiTipoDocumentoRepo;
            }
        }

        /// <summary>
        /// Backing field for DBReclutamentiTipoDocumentoDimaRepo, created on the first read.
        /// </summary>
        private static DB_E_Reclutamenti_Tipo_Documento_Dima_Repository _dbReclutementiTipoDocumentoDimaRepo;
        public static DB_E_Reclutamenti_Tipo_Documento_Dima_Repository DBReclutamentiTipoDocumentoDimaRepo
        {
            get
            {
                if (_dbReclutementiTipoDocumentoDimaRepo == null)
                {
                    _dbReclutementiTipoDocumentoDimaRepo = new DB_E_Reclutamenti_Tipo_Documento_Dima_Repository();
                }

                return _dbReclutementiTipoDocumentoDimaRepo;
            }
        }

        /// <summary>
        /// Backing field for DBReclutamentiDocumentoRepo, the last of the ten lazily created
        /// repositories.
        /// </summary>
        private static DB_E_Reclutamenti_Documento_Repository _dbReclutementiDocumentoRepo;
        public static DB_E_Reclutamenti_Documento_Repository DBReclutamentiDocumentoRepo
        {
            get
            {
                if (_dbReclutementiDocumentoRepo == null)
                {
                    _dbReclutementiDocumentoRepo = new DB_E_Reclutamenti_Documento_Repository();
                }

                return _dbReclutementiDocumentoRepo;
            }
        }
    }
}
