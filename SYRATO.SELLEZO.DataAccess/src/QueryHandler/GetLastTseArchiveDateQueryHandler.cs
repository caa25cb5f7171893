/*
 * Finds the creation date of the newest TSE archive for one company and cash terminal serial
 * number, or DateTime.MinValue when there is none.
 */
namespace SYRATO.SELLEZO.DataAccess_.QueryHandler
{
	using System;
	using System.Linq;
	using SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Queries.TSE;
	using SYRATO.SELLEZO.DataAccess_.Context;
	using SYRATO.SELLEZO.OperationContracts_.CQRS;
	using SYRATO.SELLEZO.OperationContracts_.Context;

	public class GetLastTseArchiveDateQueryHandler : IQueryHandler<GetLastTseArchiveDateQuery, DateTime>
	{
		private readonly IContextFactory _contextFactory;

		public GetLastTseArchiveDateQueryHandler(IContextFactory contextFactory)
		{
			this._contextFactory = contextFactory;
		}

		public DateTime Handle(GetLastTseArchiveDateQuery query)
		{
			using (var context = this._contextFactory.CreateNonTrackingContext<SellezoContext>())
			{
				// Existence is checked first because Max over an empty set of non-nullable
				// DateTime throws in LINQ to Entities, since the SQL MAX returns null.
				if (context.TseArchives.Any(x => x.CompanyId == query.CompanyId && x.CashTerminalSerialNumber == query.CashTerminalSerialNumber))
				{
					return context.TseArchives.Where(x => x.CompanyId == query.CompanyId && x.CashTerminalSerialNumber == query.CashTerminalSerialNumber).Max(y => y.CreateDate);
				}
				else
				{
					// DateTime.MinValue stands for "no archive yet" for this company and terminal.
					return DateTime.MinValue;
				}
			}
		}
	}
}
