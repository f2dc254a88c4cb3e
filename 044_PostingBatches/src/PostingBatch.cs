/*
 * Exposes the client scope held in the inherited batch field through a getter method.
 */
namespace PostingBatches
{
    public class PostingBatch : global::BookingBatchModel{
        [global::System.Runtime.CompilerServices.SpecialName] 
        public global::ClientScope GetClientScope() 
        { 
            return ackingField; 
        }
    }
}
