/*
 * Registers AutoMapper maps in both directions between CommissionElement and Element, and between
 * CommissionCycleView and Cycle. The HBB order, postpaid and prepaid history models map one way
 * only, into CommissionInfoCapture.
 */
using AutoMapper;
using EVBERO.CommissionEngine.AdministrationAPIs.ServiceHost.RemoteModels;
using EVBERO.CommissionEngine.Common.DataContract;
using EVBERO.CommissionEngine.Core.Domain;
using EVBERO.CommissionEngine.Core.Domain.Data;

namespace EVBERO.CommissionEngine.ExtentionServices
{
    public class MappingProfile : Profile
    {
        public MappingProfile()
        {
            CreateMap<CommissionElement, Element>();
            CreateMap<Element, CommissionElement>();
            
            CreateMap<CommissionCycleView, Cycle>();
            CreateMap<Cycle, CommissionCycleView>();

            // AutoMapper copies members by matching name, so each history type's defaulted
            // CommissionInfoTypesRef carries over wherever CommissionInfoCapture has a member with
            // that name.
            CreateMap<HbbOrderHistory, CommissionInfoCapture>();
            CreateMap<PostpaidHistory, CommissionInfoCapture>();
            CreateMap<PrepaidHistory, CommissionInfoCapture>();
        }
    }
}
