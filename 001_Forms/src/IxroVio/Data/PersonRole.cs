namespace IxroVio.Data
{
    /// <summary>
    /// A staff member's labor role (Persons.role), the labor code it works (AssigneLaborWindow.GetLabRole):
    /// body (LAB), repair (LAR), mechanical (LAM), frame (LAF), glass (LAG); PDR and wood tech have no code.
    /// Ids beside the office roles of UserRole (2, 8, 23, 30); 3 is the body tech the case card's "Shop" stands for
    /// </summary>
    public enum PersonRole
    {
        LaborBrSpr = 3,
        LaborRepair = 40,
        LaborMeh = 41,
        LaborFrame = 42,
        LaborGlass = 43,
        LaborPDR = 44,
        LaborWoodTech = 45
    }
}
