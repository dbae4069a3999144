/*
 * Pulls order attachments from an Exchange inbox through EWS, saves them to a local folder named
 * by day and extracts them with 7-Zip. AutoSaveOrder builds the service binding from the
 * RalvaTraSetting credentials and asks GetMailAttachFile for the matching file attachments. For
 * each attachment it writes the bytes to disk and starts the extractor. GetMailAttachFile finds
 * the inbox, lists its items, fetches each item's attachments one at a time and keeps only file
 * attachments whose name matches mailNamer. A message is deleted from the mailbox as soon as such
 * an attachment is found, so later runs do not return it again.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using UnionMallSync.obvivel;
namespace UnionMallSync.RalvaTra
{
    public class RalvaTraMail
    {
        String user = RalvaTraSetting.mailUserName;//邮箱账号
        String pwd = RalvaTraSetting.mailPassWord;//邮箱密码
        String domain = RalvaTraSetting.mailDomain;//认证域，隶属于这个域的账号可以认证这个域的邮件服务器的服务
        String url = RalvaTraSetting.mailUrl;//exchange服务器地址     

        /// <summary>
        /// The match is unanchored: somewhere in the name there must be 'lorsalin', then one or two
        /// digit runs each ending in '.' or '-', then digits, a dot and an extension. For example
        /// 'lorsalin12-34.zip' matches, with '12-' as the group, '34' and '.zip'.
        /// </summary>
        Regex mailNamer = new Regex(@"lorsalin(\d+[\.-]){1,2}\d+\.\w+");
        string path = @"D:\新建文件夹";//保存路径
        string sevenZip = @"C:\Program Files\7-zip\7z.exe";//解压程序路径
    
        public void AutoSaveOrder()
        {
            // 1.连接到exchange服务器
            ExchangeServiceBinding myService = ExchangeServer(user, pwd, domain, url);
            // 2.获取邮件
            List<FileAttachmentType> lstAttachFile = GetMailAttachFile(myService);

            foreach (var item in lstAttachFile)
            {
                string fileName = Path.GetFileName(item.Name);
                // GetMailAttachFile already filtered on this regex, so here it is a second check
                // on the same name.
                if (mailNamer.IsMatch(fileName))
                {
                    //  3.保存文件
                    var currentFolder = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString() + DateTime.Now.Day.ToString();
                    if (!Directory.Exists(path + "\\" + currentFolder))
                    {
                        Directory.CreateDirectory(path + "\\" + currentFolder);
                    }

                    // File.Create overwrites a file of the same name already in that day's folder.
                    FileStream csvStream = File.Create(path + "\\" + currentFolder + "\\" + fileName);
                    csvStream.Write(item.Content, 0, item.Content.Length);
                    csvStream.Close();

                    //  4.解压文件
                    System.Diagnostics.Process process = new System.Diagnostics.Process();
                    process.StartInfo.FileName = sevenZip;
                    // In 7-Zip's command line, 'e' extracts without the archive's inner folder
                    // paths, -o (with no space after it) sets the output to the day's folder, and
                    // -y answers yes to prompts, so files extracted earlier under the same name
                    // are overwritten.
                    process.StartInfo.Arguments = " e \"" + path + "\\" + currentFolder + "\\" + fileName + "\" -o\"" + path + "\\" + currentFolder + "\" -y";
                    // The extractor is started but not awaited, and Close only releases this
                    // Process object's handle while extraction goes on in its own process.
                    process.Start();
                    process.Close();
                }
            }
        }


        #region 获取邮件附件
        /// <summary>
        /// 在收件箱中找文件正确的eml邮件
        /// </summary>
        /// <returns>邮件附件列表</returns>
        private List<FileAttachmentType> GetMailAttachFile(ExchangeServiceBinding val_esb)
        {
            List<FileAttachmentType> rFile = new List<FileAttachmentType>();
            //1.获取收件箱
            DistinguishedFolderIdType[] distinguishedFolderIds = new DistinguishedFolderIdType[1];
            // The well-known inbox folder of the account that the binding authenticates as.
            distinguishedFolderIds[0] = new DistinguishedFolderIdType();
            distinguishedFolderIds[0].Id = DistinguishedFolderIdNameType.inbox;

            // Identify which folder properties to return. 
            PathToUnindexedFieldType folderDisplayName = new PathToUnindexedFieldType();
            folderDisplayName.FieldURI = UnindexedFieldURIType.folderDisplayName;
            PathToExtendedFieldType folderTileField = new PathToExtendedFieldType();
            // An extended MAPI property is requested by tag alongside the display name, but only
            // the folder id from the response is used later.
            folderTileField.PropertyTag = "0x3004";
            folderTileField.PropertyType = MapiPropertyTypeType.String;


            // Identify the shape of the returned folder object
            GetFolderType getFolder = new GetFolderType();
            getFolder.FolderIds = distinguishedFolderIds;
            getFolder.FolderShape = new FolderResponseShapeType();
            // IdOnly keeps the folder response small, and the two properties above are added on
            // top of it.
            getFolder.FolderShape.BaseShape = DefaultShapeNamesType.IdOnly;
            getFolder.FolderShape.AdditionalProperties = new BasePathToElementType[2];
            getFolder.FolderShape.AdditionalProperties[0] = folderDisplayName;
            getFolder.FolderShape.AdditionalProperties[1] = folderTileField;


            // Make the GetFolder request.
            GetFolderResponseType getFolderResponse = val_esb.GetFolder(getFolder);


            // Return the FolderInfoResponse or null if it did not exist.
            FolderInfoResponseMessageType folderResponse = (FolderInfoResponseMessageType)getFolderResponse.ResponseMessages.Items[0];

            //2.找收件箱下的所有匹配的邮件
            PathToUnindexedFieldType path = new PathToUnindexedFieldType();
            path.FieldURI = UnindexedFieldURIType.itemSubject;

            PathToUnindexedFieldType titlePath = new PathToUnindexedFieldType();
            titlePath.FieldURI = UnindexedFieldURIType.itemAttachments;

            PathToExtendedFieldType messageSize = new PathToExtendedFieldType();
            messageSize.PropertyTag = "0x1090";
            messageSize.PropertyType = MapiPropertyTypeType.Integer;

            // Identify which item properties to return in the response
            FindItemType findItemRequest = new FindItemType();
            // Shallow returns only items directly in the inbox, not in its subfolders.
            findItemRequest.Traversal = ItemQueryTraversalType.Shallow;
            findItemRequest.ItemShape = new ItemResponseShapeType();
            findItemRequest.ItemShape.BaseShape = DefaultShapeNamesType.AllProperties;
            findItemRequest.ParentFolderIds = new FolderIdType[1];
            // The inbox id resolved by GetFolder becomes the parent for the item search.
            findItemRequest.ParentFolderIds[0] = folderResponse.Folders[0].FolderId;

            FindItemResponseType findItemResponse = val_esb.FindItem(findItemRequest);

            foreach (FindItemResponseMessageType message in findItemResponse.ResponseMessages.Items)
            {
                // Response messages with an empty view are skipped before the Items cast is used.
                if (message.RootFolder.TotalItemsInView > 0)
                {
                    foreach (ItemType item in (message.RootFolder.Item as ArrayOfRealItemsType).Items)
                    {
                        GetItemType itemRequest = new GetItemType();
                        itemRequest.ItemIds = new BaseItemIdType[1];
                        // GetItem is needed because FindItem results carry no attachment list, and
                        // HasAttachments and Attachments are read from this second response.
                        itemRequest.ItemIds[0] = item.ItemId;

                        itemRequest.ItemShape = new ItemResponseShapeType();
                        itemRequest.ItemShape.BaseShape = DefaultShapeNamesType.AllProperties;

                        itemRequest.ItemShape.IncludeMimeContent = true;

                        GetItemResponseType getItemResponse = val_esb.GetItem(itemRequest);

                        ItemInfoResponseMessageType itemResponse = getItemResponse.ResponseMessages.Items[0] as ItemInfoResponseMessageType;

                        // Only the first returned item is looked at, matching the single id
                        // requested.
                        if (itemResponse.Items.Items[0].HasAttachments)
                        {
                            AttachmentType[] attachment = itemResponse.Items.Items[0].Attachments;
                            // GetItem gives attachment ids and metadata but not content, so each
                            // attachment is fetched by a separate GetAttachment call.
                            for (int i = 0; i <= (attachment.Length - 1); i++)
                            {
                                GetAttachmentType getAttachment = new GetAttachmentType();
                                RequestAttachmentIdType[] attachIDs = new RequestAttachmentIdType[1];
                                attachIDs[0] = new RequestAttachmentIdType();
                                attachIDs[0].Id = attachment[i].AttachmentId.Id;
                                getAttachment.AttachmentIds = attachIDs;
                                getAttachment.AttachmentShape = new AttachmentResponseShapeType();
                                GetAttachmentResponseType getAttachmentResponse = val_esb.GetAttachment(getAttachment);
                                // The 'as' cast yields null for other response message types, so
                                // those responses are skipped.
                                if (getAttachmentResponse.ResponseMessages.Items[0] as AttachmentInfoResponseMessageType != null)
                                {
                                    AttachmentInfoResponseMessageType responseMessage = getAttachmentResponse.ResponseMessages.Items[0] as AttachmentInfoResponseMessageType;
                                    if (responseMessage != null)
                                    {
                                        //这里理论上只存在一个附件对象，虽然服务器返回的是一个数组 
                                        //这里为什么还要判断responseMessage.ResponseClass=ResponseClassType.Success，原因是服务器可能出现Warnning的时候返回的responseMessage.Attachments数组为空
                                        if (responseMessage.ResponseClass == ResponseClassType.Success)
                                        {
                                            if (responseMessage.Attachments != null && responseMessage.Attachments.Length > 0)
                                            {
                                                AttachmentType attach = responseMessage.Attachments[0];
                                                FileAttachmentType fileAttach = attach as FileAttachmentType;
                                                // Only file attachments carry the Content bytes that
                                                // AutoSaveOrder writes, so item attachments such as
                                                // attached messages are dropped even when their name
                                                // would match.
                                                if (fileAttach != null && mailNamer.IsMatch(Path.GetFileName(fileAttach.Name)))
                                                {
                                                    //把附件加入邮件的附件列表，后续处理（保存到服务器上）
                                                    rFile.Add(fileAttach);
                                                    // The message is deleted when its attachment is
                                                    // added to the list, before AutoSaveOrder writes
                                                    // anything to disk.
                                                    DeleteItemType request = new DeleteItemType();
                                                    request.ItemIds = new BaseItemIdType[1];
                                                    ItemIdType itemID = new ItemIdType();
                                                    itemID.Id = item.ItemId.Id;
                                                    // The ChangeKey is copied along with the Id, so the
                                                    // delete refers to the version of the item seen in
                                                    // FindItem.
                                                    itemID.ChangeKey = item.ItemId.ChangeKey;

                                                    request.ItemIds[0] = itemID;

                                                    DeleteItemResponseType response = val_esb.DeleteItem(request);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The list is empty when the inbox has no qualifying attachments, and AutoSaveOrder
            // then does nothing.
            return rFile;
        }
        #endregion

        #region Exchange联机
        /// <summary>
        /// 连接Exchange服务
        /// </summary>
        /// <param name="val_user">邮箱账号</param>
        /// <param name="val_pwd">邮箱密码</param>
        /// <param name="val_domain">邮箱域名</param>
        /// <param name="val_url">邮箱服务器地址</param>
        /// <returns>EWS服务实例</returns>
        ExchangeServiceBinding ExchangeServer(string val_user, string val_pwd, string val_domain, string val_url)
        {
            // Only sets Windows credentials (user, password, domain) and the endpoint; no request
            // is sent here, so credential or address problems first show up at the GetFolder call.
            ExchangeServiceBinding myService = new ExchangeServiceBinding();
            ICredentials ic = new NetworkCredential(val_user, val_pwd, val_domain);
            myService.Credentials = ic;
            myService.Url = url;
            return myService;
        }


        #endregion
    }
}
