/*
 * Agreement kind taken by agreement validation; it declares no members.
 */
namespace DAL.Entities;

public enum AgreementType
{
}
