/*
 * Interface with one Repair method; each implementer defines what gets repaired.
 */
namespace C1.Data.ClientDb
{
	internal interface IRepairable
	{
		void Repair();
	}
}
