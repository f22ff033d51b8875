// Stands in for the EHR host's COM type CSS_Encounter.ICSS_EncounterEvents: the same three
// calls as the patient events, for a change of encounter (visit).
namespace CSS_Encounter
{
	public interface ICSS_EncounterEvents
	{
		void Canceled();
		void Committed();
		string Pending(bool Silent);
	}
}
