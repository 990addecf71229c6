using UnityEngine;

public interface IItemAttachmentObject{
    void Attached(BasicItem affected);
    bool IsStackable(BasicItem b);
}
public class ItemAttachment : MonoBehaviour
{

}
