namespace Dalrivex.GraphicsMill.Codecs
{
   using System;
   using ImagingFramework;

   /// <summary>
   /// Represents a set of Adobe resources.
   /// </summary>
   public class AdobeResourceDictionary : MetadataDictionary
   {
      /// <summary>
      /// Initializes a new instance of the AdobeResourceDictionary class.
      /// </summary>
      /// <param name="adobeResources">
      /// Pointer to the existing AdobeResource structure.
      /// </param>
      public unsafe AdobeResourceDictionary(IntPtr adobeResources)
      {
         // Set only after the pointer is stored, so the finally block calls Cleanup whenever
         // construction throws, including the null-pointer case.
         bool b = false;
         try
         {
            // A zero handle is rejected before any cast, so m_pInternalMetaData is never assigned
            // null here.
            if (adobeResources.ToPointer() == null)
            {
               throw new ArgumentNullException("adobeResources");
            }

            // The native block is kept as the base IfwMetaData pointer; InternalMetaData casts it
            // back to AdobeResources.
            m_pInternalMetaData = (IfwMetaData*)adobeResources.ToPointer();
            b = true;
         }
         finally
         {
            if (false == b)
            {
               Cleanup();
            }
         }
      }

      /// <summary>
      /// Initializes a new instance of the AdobeResourceDictionary class.
      /// </summary>
      internal unsafe AdobeResourceDictionary(AdobeResources* pAdobeResources)
      {
         // Same pattern as the public constructor: Cleanup runs only if the pointer was not
         // stored.
         bool b = false;
         try
         {
            if (pAdobeResources == null)
            {
               throw new ArgumentNullException("pAdobeResources");
            }

            m_pInternalMetaData = (IfwMetaData*)pAdobeResources;
            b = true;
         }
         finally
         {
            if (false == b)
            {
               Cleanup();
            }
         }
      }

      /// <summary>
      /// Gets a pointer to the internal AdobeResources structure.
      /// </summary>
      internal unsafe AdobeResources* InternalMetaData
      {
         get
         {
            // Lock and Unlock are paired through try/finally, so the lock is released even if
            // reading the pointer throws.
            Lock();
            try
            {
               return _InternalMetaData;
            }
            finally
            {
               Unlock();
            }
         }
      }

      /// <summary>
      /// Gets a pointer to the internal AdobeResources structure but does NOT LOCK THE OBJECT.
      /// </summary>
      internal unsafe AdobeResources* _InternalMetaData
      {
         // Callers must already hold the lock or accept unsynchronized access; no locking happens
         // here.
         get
         {
            return (AdobeResources*)m_pInternalMetaData;
         }
      }
   }
}
