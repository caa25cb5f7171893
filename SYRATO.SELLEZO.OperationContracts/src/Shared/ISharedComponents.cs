using System;
using System.Collections.Generic;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.OperationContracts_.Shared
{
    public interface IWatchdogInfoProvider
    {
        void WriteTimestampToSharedMemory();
    }

    public interface IServiceInfoCollector
    {
        List<ServiceInfo> Collect(string scope, string sellezoServerIp);
    }

    public interface IFileRepository
    {
        void Save<T>(T obj);

        T Load<T>() where T : new();
    }

    public interface IDateTimeAgent
    {
        DateTime? ChangeUtcToWesternEuropeStandardTime(DateTime? datetTimeUtc);

        DateTime DateTimeNow();

        DateTime DateTimeUtcNow();

        DateTime DateTimeToday();
    }

    public interface INetFrameworkVersionMapper
    {
        string CheckFor45PlusVersion(int releaseKey);

        IReadOnlyList<ChartInformation> DictionaryKeyConverter(IReadOnlyList<NetFramworkChartInformation> chartInformations);
    }

    public interface ILocalCache
    {
        bool Contains(string key);

        T Get<T>(string key);

        void Set(string key, object value, DateTimeOffset expirationTime);

        void Remove(string key);
    }

    public interface IMailSender
    {
        void SendReleaseProcessStatusMailToSyrato(string subjectText, string bodyText, string releaseProcessVersion, string activeReleaseProcessEmailAddresses);

        void SendLicenseAddedMailToCustomer(string customerEmail);

        void SendMailToSyrato(string subjectText, string bodyText);
    }

    public interface ISyratoHashcodeManager
    {
        IReadOnlyList<SyratoHashcode> SyratoHashcodesToCheck(IReadOnlyList<SyratoHashcode> syratoHashcodes);
    }

    public interface IPcsV2ProductInfoManager
    {
        string GetProductNameByApplicationId(int applicationId);
    }
}
