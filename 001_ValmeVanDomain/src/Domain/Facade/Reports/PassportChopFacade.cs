/*
 * Counts mgo_ohrobj rows with a given pr_status that join on UidUl to mgo_ul rows whose tiporg is
 * in a given set and whose pr_status equals orgStatus; the second count also requires datedo
 * earlier than a given date.
 */
using System;
using System.Linq;
using AutoMapper;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class PassportChopFacade
    {
        private sealed partial class ath
        {
            internal int emo(short?[] tipsOrg, short orgStatus, short status)
            {
               // Each join match is counted, so an mgo_ohrobj row that matches several mgo_ul rows
               // on UidUl counts once per match; an empty tipsOrg array gives zero.
               return (from w in this.eml._context.mgo_ohrobj
                       where (int?) w.pr_status == (int?) status
                       select w).Join(from w in this.eml._context.mgo_ul
                                      where tipsOrg.Contains(w.tiporg) && (int?) w.pr_status == (int?) orgStatus
                                      select w, k => k.UidUl, u => u.UidUl, (k, u) => new { k.UidOhrobj }).Count();
            }
                
            internal int emp(short?[] tipsOrg, short orgStatus, short status, DateTime date)
            {
               // Rows with no datedo are left out, and a datedo equal to date is not counted,
               // since the comparison is strict.
               return (from w in this.eml._context.mgo_ohrobj
                       where (int?) w.pr_status == (int?) status && w.datedo.HasValue && w.datedo < date
                       select w).Join(from w in this.eml._context.mgo_ul
                                      where tipsOrg.Contains(w.tiporg) && (int?) w.pr_status == (int?) orgStatus
                                      select w, k => k.UidUl, u => u.UidUl, (k, u) => new { k.UidOhrobj }).Count();
            }
        }
    }
}
