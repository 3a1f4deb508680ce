using System.ServiceModel;
using System.CodeDom.Compiler;

namespace KNmNciprBD.ServiceReference
{
    using System;
    
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmNciprWCF", SessionMode=SessionMode.Required)]
    public interface IAppServerService {
        
        [OperationContractAttribute(Action="http://kactus/IKNmNciprWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmNciprWCF/AS_ApplyUpdatesResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [OperationContractAttribute(Action="http://kactus/IKNmNciprWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmNciprWCF/AS_GetRecordsResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [OperationContractAttribute(Action="http://kactus/IKNmNciprWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmNciprWCF/AS_DataRequestResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [OperationContractAttribute(Action="http://kactus/IKNmNciprWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmNciprWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [OperationContractAttribute(Action="http://kactus/IKNmNciprWCF/AS_GetParams", ReplyAction="http://kactus/IKNmNciprWCF/AS_GetParamsResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [OperationContractAttribute(Action="http://kactus/IKNmNciprWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmNciprWCF/AS_RowRequestResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [OperationContractAttribute(Action="http://kactus/IKNmNciprWCF/AS_Execute", ReplyAction="http://kactus/IKNmNciprWCF/AS_ExecuteResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [OperationContractAttribute(Action="http://kactus/IKNmNciprWCF/ProgramLogin", ReplyAction="http://kactus/IKNmNciprWCF/ProgramLoginResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [OperationContractAttribute(Action="http://kactus/IKNmNciprWCF/Generic", ReplyAction="http://kactus/IKNmNciprWCF/GenericResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        
        [OperationContractAttribute(Action="http://kactus/IKNmNciprWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmNciprWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [OperationContractAttribute(Action="http://kactus/IKNmNciprWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmNciprWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [OperationContractAttribute(Action="http://kactus/IKNmNciprWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmNciprWCF/BuscarPathProgramaArregloResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [OperationContractAttribute(Action="http://kactus/IKNmNciprWCF/GenerarRMT", ReplyAction="http://kactus/IKNmNciprWCF/GenerarRMTResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [OperationContractAttribute(Action="http://kactus/IKNmNciprWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmNciprWCF/AsignaEmpresaResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [OperationContractAttribute(Action="http://kactus/IKNmNciprWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmNciprWCF/EjecutarSQLResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
