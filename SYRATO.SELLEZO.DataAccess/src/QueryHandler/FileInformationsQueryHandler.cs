using System.Collections.Generic;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
    /// <summary>
    /// Lists every file of the update store; the product names are filled in by the caller.
    /// </summary>
    public class FileInformationsQueryHandler : IQueryHandler<FileInformationsQuery, IReadOnlyList<FileInformationDto>>
    {
        private readonly IContextFactory _contextFactory;

        public FileInformationsQueryHandler(IContextFactory contextFactory)
        {
            _contextFactory = contextFactory;
        }

        public IReadOnlyList<FileInformationDto> Handle(FileInformationsQuery query)
        {
            using (var context = _contextFactory.CreateNonTrackingContext<SellezoContext>())
            {
                return context.FileInformations.ToArray().Select(x => new FileInformationDto
                {
                    Id = x.Id,
                    FileName = x.FileName,
                    Alias = x.Alias,
                    CompanyName = x.CompanyName,
                    FileMajorPart = x.FileMajorPart,
                    FileMinorPart = x.FileMinorPart,
                    FileBuildPart = x.FileBuildPart,
                    FilePrivatePart = x.FilePrivatePart,
                    Parameters = x.Parameters,
                    Size = x.Size,
                    Sha256Hash = x.Sha256Hash,
                    IsUploadManually = x.IsUploadManually
                }).ToList();
            }
        }
    }
}
