using System;
using AutoMapper;
using BrivaVan.Interfaces;
using Plugin.Media.Abstractions;
using System.Linq.Expressions;
using PCLStorage;
using BrivaVan.Models;
using BrivaVan.Models.Sync;
using BrivaVan.Models.NonSync;
using BrivaVan.Models.WebService;
using BrivaVan.ViewModels;
using Caltemex.Obnedor.DomainObject.FormsSchema.Schemas.v1_0_0.Models;
using BrivaVan.Settings;
using BrivaVan.Utilities;
using BrivaVan.Models.Forms.UI;

#if WINDOWS_UWP || __DROID__ || __IOS__
using System.Net.Http;
#else
#endif

namespace BrivaVan.Wrapper
{
    public class AutoMapperWrapper : IAutoMapper
    {
        readonly ILoggingService _loggingService;
        readonly IConfigurationManager _configurationManager;

        public IMapper Mapper { get; private set; }

        public AutoMapperWrapper(ILoggingService loggingService, IConfigurationManager configurationManager)
        {
            this._loggingService = loggingService;
            this._configurationManager = configurationManager;

            this.CreateAutoMapping();
        }

        void CreateAutoMapping()
        {
            try
            {
                var auto = new MapperConfiguration(cfg =>
                {
                    // Maps read no static (extension) methods: AutoMapper would otherwise close System.Linq's
                    // generic ones over Guid and DateTime members, which .NET 7 and later refuse.
                    cfg.ShouldMapMethod = method => !method.IsStatic;
                    cfg.CreateMap<ServiceDelivery_Incidents, ServiceDelivery_IncidentsV184>();
                    cfg.CreateMap<ServiceDelivery_Incidents, ServiceDelivery_IncidentsV202>();
                    cfg.CreateMap<ServiceDelivery_Incidents, ServiceDelivery_IncidentsV213>();
                    cfg.CreateMap<ServiceDelivery_FormSubmissions, ServiceDelivery_FormSubmissionsV192>();
                    cfg.CreateMap<ServiceDelivery_FormSubmissions, ServiceDelivery_FormSubmissionsV213>();
                    cfg.CreateMap<ServiceDelivery_TourLocationLog, ServiceDelivery_TourLocationLogV213>();
                    cfg.CreateMap<ServiceDelivery_Tour, ServiceDelivery_TourV213>();
                    cfg.CreateMap<ServiceDelivery_IncidentLogs, ServiceDelivery_IncidentLogsV191>();
                    cfg.CreateMap<FormSchema, FormItem>();
                    cfg.CreateMap<TourLocation, CachedTourLocation>()
                        .ForMember(dest => dest.DutyId, opt => opt.MapFrom(o => _configurationManager.PunchResponseData.DutyId));

                    cfg.CreateMap<CachedTourLocation, TourLocation>();
                    cfg.CreateMap<FormItem, ServiceDelivery_FormSubmissions>();

                    /* Forms schema conversion */
                    cfg.CreateMap<FormPageViewModel, FormSchema>();
                    cfg.CreateMap<BoolField, QuestionItem>().ForMember(dest => dest.AnswerType, opt => opt.MapFrom(src => src.FieldType));
                    cfg.CreateMap<DateField, QuestionItem>().ForMember(dest => dest.AnswerType, opt => opt.MapFrom(src => src.FieldType));
                    cfg.CreateMap<Dec2Field, QuestionItem>().ForMember(dest => dest.AnswerType, opt => opt.MapFrom(src => src.FieldType));
                    cfg.CreateMap<EmailField, QuestionItem>().ForMember(dest => dest.AnswerType, opt => opt.MapFrom(src => src.FieldType));
                    cfg.CreateMap<IntField, QuestionItem>().ForMember(dest => dest.AnswerType, opt => opt.MapFrom(src => src.FieldType));
                    cfg.CreateMap<PickField, QuestionItem>().ForMember(dest => dest.AnswerType, opt => opt.MapFrom(src => src.FieldType));
                    cfg.CreateMap<TextField, QuestionItem>().ForMember(dest => dest.AnswerType, opt => opt.MapFrom(src => src.FieldType));
                    cfg.CreateMap<TemplateField, QuestionItem>().ForMember(dest => dest.AnswerType, opt => opt.MapFrom(src => src.FieldType));
                    cfg.CreateMap<SignatureField, QuestionItem>().ForMember(dest => dest.AnswerType, opt => opt.MapFrom(src => src.FieldType));
                    cfg.CreateMap<PhotoField, QuestionItem>().ForMember(dest => dest.AnswerType, opt => opt.MapFrom(src => src.FieldType));
                    cfg.CreateMap<TelephoneField, QuestionItem>().ForMember(dest => dest.AnswerType, opt => opt.MapFrom(src => src.FieldType));
                    cfg.CreateMap<PostcodeField, QuestionItem>().ForMember(dest => dest.AnswerType, opt => opt.MapFrom(src => src.FieldType));
                    cfg.CreateMap<RatingField, QuestionItem>().ForMember(dest => dest.AnswerType, opt => opt.MapFrom(src => src.FieldType));
                    cfg.CreateMap<SelectionListField, QuestionItem>().ForMember(dest => dest.AnswerType, opt => opt.MapFrom(src => src.FieldType));


                    cfg.CreateMap<TemplateField, TemplateConfig>();
                    cfg.CreateMap<BoolField, BoolConfig>();
                    cfg.CreateMap<DateField, DateConfig>();
                    cfg.CreateMap<Dec2Field, DecimalConfig>();
                    cfg.CreateMap<IntField, IntConfig>();
                    cfg.CreateMap<PickField, PickConfig>();
                    cfg.CreateMap<RatingField, RatingConfig>();
                    cfg.CreateMap<TextField, TextConfig>();
                    cfg.CreateMap<SelectionListField, SelectionConfig>();

                    cfg.CreateMap<Section, FormSectionItem>();

                    cfg.CreateMap<FormSchemaTranslation, FormItem>();
                    cfg.CreateMap<SectionTranslation, FormSectionItem>();
                    cfg.CreateMap<FieldTranslation, QuestionItem>();
                });

                this.Mapper = new Mapper(auto);
            }
            catch (InvalidOperationException e)
            {
                _loggingService.Trace($"CreateAutoMapping() => {e.Message}");
            }
        }
    }
}
