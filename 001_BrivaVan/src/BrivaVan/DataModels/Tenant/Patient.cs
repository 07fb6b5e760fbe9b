using System.Collections.Generic;

namespace BrivaVan.DataModels.Tenant
{
    /// <summary>
    /// Represents a patient (base properties)
    /// </summary>
    public abstract class PatientDataBase : Entity
    {
        public int Id { get; set; }
        public string FullName { get; set;}
        public string Address { get; set; }

    }

    /// <summary>
    /// Representation of a tenant's patient 
    /// </summary>
    public class Patient : PatientDataBase
    {
        public int AllergyCount { get; set; }
        public int AppointmentCount { get; set; }
        public int RecordCount { get; set; }
        public int FollowupCount { get; set; }
    }

    /// <summary>
    /// Contains a list of patients. This is a separate item to the IList<Patient>, which already supports the Count properrty
    /// to inform front-end developers what is the patient count.
    /// </summary>
    public class PatientListAndPatientCount
    {
        /// <summary>
        /// Carried as its own value beside Patients rather than read from Patients.Count.
        /// </summary>
        public int PatientCount { get; set; }
        public List<Patient> Patients { get; set; }
    }

    /// <summary>
    /// An entry or exit from a facility.
    /// </summary>
    public class Attendance
    {
        /// <summary>
        /// One shape serves both directions. A bool defaults to false, so an Attendance whose
        /// IsEntering is never set reads as an exit.
        /// </summary>
        public int PatientID { get; set; }
        /// <summary>
        /// If true, the patient is entering the clinic. Set to false for exiting the clinic.
        /// </summary>
        public bool IsEntering { get; set; }
    }
}
