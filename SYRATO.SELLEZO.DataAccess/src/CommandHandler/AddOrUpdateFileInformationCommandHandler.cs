/*
 * Upserts one FileInformation row keyed by the Id carried in the DTO. An existing row is loaded,
 * or a new one is added with that same Id. Every descriptive field is then copied from the DTO:
 * name, alias, company, the four file-version parts, parameters, size, SHA-256 hash and the
 * manual-upload flag. The timestamp is set from the local clock rather than taken from the DTO.
 */
using System;
using System.Linq;
using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands;
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.OperationContracts_.Context;

namespace SYRATO.SELLEZO.DataAccess_.CommandHandler;

public class AddOrUpdateFileInformationCommandHandler : ICommandHandler<AddOrUpdateFileInformationCommand>
{
	private readonly IContextFactory _contextFactory;

	public AddOrUpdateFileInformationCommandHandler(IContextFactory contextFactory)
	{
		_contextFactory = contextFactory;
	}

	public void Handle(AddOrUpdateFileInformationCommand commmand)
	{
		var fileInformationDto = commmand.FileInformationDto;
		using (var sellezoContext = _contextFactory.CreateTrackingContext<SellezoContext>())
		{
			var fileInformation = sellezoContext.FileInformations.FirstOrDefault(x => x.Id == fileInformationDto.Id);
			if (fileInformation == null)
			{
				fileInformation = new FileInformation();
				sellezoContext.FileInformations.Add(fileInformation);
			}
			// Assigned on both paths so that a newly added row carries the caller's Id rather than
			// a default one.
			fileInformation.Id = fileInformationDto.Id;
			fileInformation.FileName = fileInformationDto.FileName;
			fileInformation.Alias = fileInformationDto.Alias;
			fileInformation.CompanyName = fileInformationDto.CompanyName;
			fileInformation.FileBuildPart = fileInformationDto.FileBuildPart;
			fileInformation.FileMajorPart = fileInformationDto.FileMajorPart;
			fileInformation.FileMinorPart = fileInformationDto.FileMinorPart;
			fileInformation.FilePrivatePart = fileInformationDto.FilePrivatePart;
			fileInformation.Parameters = fileInformationDto.Parameters;
			fileInformation.Size = fileInformationDto.Size;
			fileInformation.Sha256Hash = fileInformationDto.Sha256Hash;
			// Local time at each save, so an update also refreshes the timestamp even if no other
			// field changed.
			fileInformation.TimeStamp = DateTime.Now;
			fileInformation.IsUploadManually = fileInformationDto.IsUploadManually;
			sellezoContext.SaveChanges();
		}
	}
}
