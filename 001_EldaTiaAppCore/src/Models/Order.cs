/*
 * Models one weekly order row for a person: party, appointment and presence counts, sales, and a
 * state stored as one character. State decodes that character, and WeekNumber and WeekYear slice
 * the CodWeek code. OrdersItemFetchableList is the list type for these rows and passes a fetch
 * size of 50 to its FetchableDataStoreList base.
 */
using MvvmCross;
using EldaTia.App.Core.Services;
using EldaTia.App.Core.Collections;

namespace EldaTia.App.Core.Models
{
    public class Order:BaseModel
    {
        /// <summary>
        /// The values are character codes, so an OrderState of "C" decodes to Confirmed.
        /// </summary>
        public enum OrderStateEnum
        {
            Opened = 65, //A
            ConfirmedByInc = 66, //B
            Confirmed = 67, //C
            Sended = 68, //D
        }

        public string CodAzi { get; set; }
        public string CodInc { get; set; }
        public string CodWeek { get; set; }
        public string OrderState { get; set; }
        public int? NumParty { get; set; }

        public int? NumPartyWeek1 { get; set; }
        public int? NumPartyWeek2 { get; set; }
        
        public int? NumAppointments { get; set; }
        public int? NumPresence { get; set; }

        public decimal? Sales { get; set; }
        public string Motivation { get; set; }
        public bool? IsStateVisible { get; set; } = false;
        public bool IsLoadingRow { get; set; }
        /// <summary>
        /// Takes characters 5–6 of CodWeek for the week and characters 0–3 for the year, so a code
        /// shaped like "YYYY-WW" splits into both parts. CodWeek must hold at least seven
        /// characters.
        /// </summary>
        public string WeekNumber => CodWeek.Substring(5, 2);
        public string WeekYear => CodWeek.Substring(0, 4);
        
        /// <summary>
        /// A null OrderState means Opened. Otherwise the first character is cast and matched, and
        /// any character outside A–D also falls back to Opened. For example, "D" gives Sended and
        /// "Z" gives Opened.
        /// </summary>
        public OrderStateEnum State {
            get
            {
                if (OrderState == null)
                    return OrderStateEnum.Opened;
                var statoOrdine = (OrderStateEnum)OrderState[0];
                switch (statoOrdine) {
					case OrderStateEnum.Opened:
						return OrderStateEnum.Opened;
					case OrderStateEnum.ConfirmedByInc:
						return OrderStateEnum.ConfirmedByInc;
					case OrderStateEnum.Confirmed:
						return OrderStateEnum.Confirmed;
					case OrderStateEnum.Sended:
						return OrderStateEnum.Sended;
					default:
						return OrderStateEnum.Opened;
				}
            }
        }

        /// <summary>
        /// The only constructor. Counts, OrderState and Motivation start unset, so State reads
        /// Opened until OrderState is filled.
        /// </summary>
        public Order(string codAzi, string codInc, string codWeek, decimal? sales, bool isLoadingRow)
        {
            this.CodAzi = codAzi;
            this.CodInc = codInc;
            this.CodWeek = codWeek;
            this.Sales = sales;
            this.IsLoadingRow = isLoadingRow;
        }
    }

    public class OrdersItemFetchableList : FetchableDataStoreList<Order>
    {
        /// <summary>
        /// The row count handed to the FetchableDataStoreList base as its fetch size.
        /// </summary>
        public const int FETCH_ROW_NUMBER = 50;
        public OrdersItemFetchableList() : base(FETCH_ROW_NUMBER) { }
    }
}
