/*
 * Exposes one AutoMapper IMapper for object mapping.
 */
using AutoMapper;

namespace BrivaVan.Interfaces
{
    public interface IAutoMapper
    {
        IMapper Mapper { get; }
    }
}
