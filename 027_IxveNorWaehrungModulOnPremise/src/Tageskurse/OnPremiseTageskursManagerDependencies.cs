/*
 * Gives the on-premise tageskurs manager the tenant's country. It narrows the context to its
 * on-premise form, looks up the tenant database name through the injected aggregator, and turns an
 * unknown tenant into an exception.
 */
using System.Threading;
using System.Threading.Tasks;

using IxveNor.Abstractions;
using IxveNor.Common.Interfaces;
using IxveNor.Common.OnPremise.Extensions;
using IxveNor.Mandant.Core;
using IxveNor.Waehrung.Business.OnPremise.Tageskurse;
using IxveNor.Waehrung.Modul.OnPremise.Tageskurse.Exceptions;

namespace IxveNor.Waehrung.Modul.OnPremise.Tageskurse;

internal class OnPremiseTageskursManagerDependencies : OnPremiseTageskursManager.IDependencies
{
    public OnPremiseTageskursManagerDependencies(IMandantInformationAggregator mandantInformationAggregator)
    {
        MandantInformationAggregator = mandantInformationAggregator;
    }

    private IMandantInformationAggregator MandantInformationAggregator { get; }

    public async Task<MandantenLand> GetMandantenLandAsync(IContext context, CancellationToken cancellationToken)
    {
        var onPremiseContext = context.AsOnPremiseContext();

        // A null lookup result means the database name matches no tenant, so the method throws
        // here and never reads the country from a null record.
        var mandantInformation = await MandantInformationAggregator.GetMandantOrNullAsync(onPremiseContext.TenantDatabaseName, cancellationToken)
            ?? throw new MandantDatenbankUnbekanntException(onPremiseContext.TenantDatabaseName);

        return mandantInformation.MandantenLand;
    }
}
