// Stands in for the EHR host's COM type CSS_Patient.ICSS_PatientEvents: the host asks its
// controls before a patient change (Pending: "Cancel" vetoes, "" allows) and tells them after.
namespace CSS_Patient
{
	public interface ICSS_PatientEvents
	{
		void Canceled();
		void Committed();
		string Pending(bool Silent);
	}
}
