/*
 * Declares the AutoMapper profile that turns service DTOs into view models. SimpleInjectorConfig
 * adds it to a single MapperConfiguration at startup. Most maps here match members by name.
 */
using System;
using AutoMapper;
using SYRATO.SELLEZO.ServerApp_.ViewModels;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.ServerApp_
{
    public class AutoMapperConfig : Profile
    {
        public AutoMapperConfig()
        {
            CreateMap<HardwareDto, HardwareViewModel>();
            CreateMap<SoftwareDto, SoftwareViewModel>();
            CreateMap<ClientStatus, ClientStatusViewModel>();

            CreateMap<NetworkDto, NetworkViewModel>();

            // Applies wherever a NetworkCategory member maps onto a string member and gives a
            // German label. A value outside the four named ones, such as a cast integer, throws.
            CreateMap<NetworkCategory, string>().ConvertUsing((sourceValue, destination) => sourceValue switch
            {
                NetworkCategory.Unknown => "Unbekanntes Netzwerk",
                NetworkCategory.Private => "Privates Netzwerk",
                NetworkCategory.Public => "Öffentliches Netzwerk",
                NetworkCategory.Domain => "Domänennetzwerk",
                _ => throw new ArgumentOutOfRangeException()
            });

            CreateMap<NetworkInfoDto, NetworkInfoViewModel>();
            CreateMap<SecurityDto, SecurityViewModel>();

            CreateMap<FirewallDto, FirewallViewModel>();
            CreateMap<ClientDto, ClientViewModel>();
            CreateMap<ClientExtendedDto, ClientDetailsViewModel>();
            CreateMap<FileInformationDto, FileInformationViewModel>()
                .ForMember(target => target.FileVersion,
                    options => options.MapFrom(source => source.FileVersionComputed));
            // The reverse map has no FileVersion rule and copies members by matching names only.
            CreateMap<FileInformationViewModel, FileInformationDto>();
            CreateMap<ProtocolDto, ProtocolEntryViewModel>();
        }
    }
}
