/*
 * Stateless type whose only member is an empty public parameterless constructor.
 */
namespace CommerceFulfillment.Entity.Order
{
  public class PlaceOrderStatus
  {
    #region Constructors
    public PlaceOrderStatus()
    {
    }
    #endregion
  }
}
