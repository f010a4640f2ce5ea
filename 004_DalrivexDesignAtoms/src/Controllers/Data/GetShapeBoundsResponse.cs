namespace Dalrivex.DesignAtoms.Controllers.Data
{
}
