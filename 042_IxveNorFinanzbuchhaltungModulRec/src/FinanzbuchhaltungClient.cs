/*
 * Checks whether a posting with a given account, contra account and tax code can be booked for one
 * tenant and year database. Each call resolves a booking-batch validator and a mandant manager,
 * reads mandant and jahr for a context built from the two database names, and hands them to the
 * validator.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using IxveNor.Common.OnPremise.Models;
using IxveNor.Finanzbuchhaltung.Common.OnPremise.Buchungsstapel.Interfaces;
using IxveNor.Rechnungswesen.Common.OnPremise.Mandanten.Interfaces;

namespace IxveNor.Finanzbuchhaltung.Modul.Rechnungswesen.Net;

public class FinanzbuchhaltungClient
{
    public FinanzbuchhaltungClient(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
    }

    private IServiceProvider ServiceProvider { get; }

    public async Task<bool> KannBuchen(string tenantDatabasename, string yearDatabasename, string konto,
                                       string gegenkonto, string steuerCode)
    {
        // A scope per call lets scoped services be resolved from this singleton, and disposes them
        // when the method returns.
        using var scope = ServiceProvider.CreateScope();
        var buchungsStapelValidator = scope.ServiceProvider.GetRequiredService<IOnPremiseBuchungsStapelValidator>();
        var mandantManager = scope.ServiceProvider.GetRequiredService<IOnPremiseMandantManager>();
        var context = new OnPremiseContext
        {
            AccessLevel = null,
            DatenDatabaseName = null,
            TenantDatabaseName = tenantDatabasename,
            YearDatabaseName = yearDatabasename
        };
        var (mandant, jahr) = await mandantManager.ReadMandantUndJahrAsync(context, CancellationToken.None);
        // With CancellationToken.None, neither the read nor the check can be cancelled by the
        // caller.
        var result = await buchungsStapelValidator.KannBuchenAsync(context, mandant, jahr, konto, gegenkonto, steuerCode,
                                                                   CancellationToken.None);
        return result;
    }
}
