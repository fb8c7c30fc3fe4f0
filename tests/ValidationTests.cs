/*
 * Checks the validation services against seeded data: when a landlord may be blocked or deleted,
 * when agreement and contract dates are valid, and when an invoice may be removed.
 */
using BLL.Interfaces.Validation;
using Common.Enums;
using DAL.Entities;
using DAL.Interfaces;
using Xunit;

namespace Tests;

public class ValidationTests : DatabaseTest
{
    [Fact]
    public async Task LandlordMayBeBlockedWhenKnownAndDeletedWhenWithoutFlats()
    {
        var flat = await AddFlat(1, 0, false);
        var uow = Get<IUnitOfWork>();
        var withoutFlats = new Landlord { Email = "free@example.com" };
        await uow.LandlordRepository.Create(withoutFlats);
        await uow.CommitAsync();
        var service = Get<ILandlordValidationService>();

        // Blocking needs only an existing landlord, while deleting also needs the landlord to have
        // no flats; the unknown id 999 fails both.
        Assert.True(await service.CanBlockLandlord(flat.LandlordId));
        Assert.False(await service.CanBlockLandlord(999));
        Assert.False(await service.CanDeleteLandlord(flat.LandlordId));
        Assert.True(await service.CanDeleteLandlord(withoutFlats.Id));
        Assert.False(await service.CanDeleteLandlord(999));
    }

    [Theory]
    [InlineData(null, null, true)]
    [InlineData(null, 1, false)]
    [InlineData(1, null, true)]
    [InlineData(1, 1, true)]
    [InlineData(2, 1, false)]
    public async Task AgreementAndContractDatesAreValidWhenTheStartIsNotAfterTheEnd(int? startDay, int? endDay, bool valid)
    {
        // All days fall in January 2026. A start without an end is valid and an end without a
        // start is not; equal days pass, while a start one day after the end fails.
        DateTime? start = startDay == null ? null : new DateTime(2026, 1, startDay.Value);
        DateTime? end = endDay == null ? null : new DateTime(2026, 1, endDay.Value);

        Assert.Equal(valid, await Get<IValidationAgreementService>().ValidateAgreement(start, end, default));
        // ValidateContract takes non-nullable dates, so it is checked only when both are set.
        if (start != null && end != null)
        {
            Assert.Equal(valid, await Get<IValidationContractService>().ValidateContract(start.Value, end.Value));
        }
    }

    [Theory]
    [InlineData(InvoiceStatus.NotPrinted, true)]
    [InlineData(InvoiceStatus.Printed, false)]
    public async Task OnlyAnUnprintedInvoiceMayBeRemoved(InvoiceStatus status, bool removable)
    {
        var uow = Get<IUnitOfWork>();
        var invoice = new Invoice { Status = status };
        await uow.InvoiceRepository.Create(invoice);
        await uow.CommitAsync();

        // NotPrinted allows removal and Printed does not.
        Assert.Equal(removable, await Get<IValidationInvoiceService>().ValidateInvoiceBeforeRemove(invoice.Id));
    }
}
