/*
 * Loads parties for the current week from the V2 extender data context and keeps those created
 * recently in CurrentWeekParties. PartiesNumber reports their count. The list starts empty and
 * only LoadCurrentWeekParties replaces it. That method logs and rethrows any failure, which leaves
 * the previous list in place.
 */
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.DBEngine;
using EldaTia.App.Core.Repositories;
using AnalyticsTrack.SDK;
using AnalyticsTrack.SDK.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EldaTia.App.Core.Utilities;

public class OrdersManager
{
    private IDB db;
     
    public List<PartyItem> CurrentWeekParties { get; private set; } = new List<PartyItem>();
    public int PartiesNumber => this.CurrentWeekParties.Count();
   
    public OrdersManager()
    {
        this.db = ApplicationDataContext.CtxV2Extender;
    }

    public void LoadCurrentWeekParties(int createdOnPreviusNMonth)
    {
        try
        {
            // The sign is made negative, so 3 and -3 both mean three months back. A value of 3
            // keeps parties created on or after now minus three months.
            createdOnPreviusNMonth = createdOnPreviusNMonth > 0 ? createdOnPreviusNMonth * -1 : createdOnPreviusNMonth;

            this.CurrentWeekParties = db.PartyRepo
                .GetItemsBySettimana("CURRENT").ToList()            
                .Where(x => x.DateCreated >= DateTime.Now.AddMonths(createdOnPreviusNMonth))
                .ToList();
        }
        catch (Exception ex)
        {
            Analytics.Track(ex.Message, ex.Source, ex.StackTrace, AnalyticsLevels.Critical);
            throw;
        }
    }
}
